/*
 * Wraps Newtonsoft.Json with one shared settings object and turns failures into logged errors with
 * fallback results. Serialize returns an empty string on failure and Deserialize returns
 * default(T). Successful results are logged only when enableLog was passed.
 */
using Core.Utils;
using Newtonsoft.Json;

namespace Core.Services
{
    public class JsonSerializer : ISerializer
    {
        private readonly bool _enableLog;
        
        /// <summary>
        /// TypeNameHandling.Auto writes a $type entry when an object's runtime type differs from
        /// its declared type, so such values deserialize as the same subtype. Formatting.None keeps
        /// the output on one line.
        /// </summary>
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.Auto,
            Formatting = Formatting.None
        };
        
        public JsonSerializer(bool enableLog = false)
        {
            _enableLog = enableLog;
        }
        
        public string Serialize(object obj)
        {
            try
            {
                var json = JsonConvert.SerializeObject(obj, _settings);
                
                if(_enableLog)
                    CustomDebug.Log($"[{nameof(JsonSerializer)}] Serialized JSON: {json}");
                
                return json;
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[{nameof(JsonSerializer)}] Failed Serialize obj: {ex}");
                return string.Empty;
            }
        }

        public T Deserialize<T>(string json)
        {
            try
            {
                var result = JsonConvert.DeserializeObject<T>(json, _settings);
                
                if(_enableLog)
                    CustomDebug.Log($"[{nameof(JsonSerializer)}] Deserialized Object: {result}");
                
                return result;
            }
            catch (System.Exception ex)
            {
                CustomDebug.Error($"[{nameof(JsonSerializer)}] Failed Deserialize json: {ex}");
                return default;
            }
        }
    }
}
