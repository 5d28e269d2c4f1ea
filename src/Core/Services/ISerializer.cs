namespace Core.Services
{
    public interface ISerializer
    { 
        /// <summary>
        /// Interface members are public by default, so these modifiers change nothing.
        /// </summary>
        public string Serialize(object obj);
        public T Deserialize<T>(string json);
    }
}
