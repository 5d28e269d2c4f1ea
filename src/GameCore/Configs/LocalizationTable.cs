/*
 * Selects a localization table; Main is the only one.
 */
namespace GameCore.Configs
{
    public enum LocalizationTable
    {
        Main,
    }
}
