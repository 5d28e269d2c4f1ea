/*
 * Supplies the default storage and serializer: a FileSaveDataStorage and a JsonSerializer
 * constructed with false.
 */
using Core.Services;

namespace GameCore.Services
{
    public static class SavingUtils
    {
        public static ISaveDataStorage GetDefaultDataStorage()
        {
            return new FileSaveDataStorage();
        }

        public static ISerializer GetDefaultSerializer()
        {
            return new JsonSerializer(false);
        }
    }
}
