using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace UiPath.Vision.OCR.Engine
{
    public static class EngineOptionsHelper
    {
        /// <summary>Reads engine settings from their JSON form; an empty string gives the defaults.</summary>
        public static T Deserialize<T>(string engineOptions) where T : BaseEngineOptions, new()
        {
            if (string.IsNullOrWhiteSpace(engineOptions))
                return new T();
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(engineOptions)))
                return (T)new DataContractJsonSerializer(typeof(T)).ReadObject(ms);
        }
    }
}
