/*
 * Converts objects to JSON-style strings and back into a requested type.
 */
namespace Core.Services
{
    public interface ISerializer
    { 
        public string Serialize(object obj);
        public T Deserialize<T>(string json);
    }
}
