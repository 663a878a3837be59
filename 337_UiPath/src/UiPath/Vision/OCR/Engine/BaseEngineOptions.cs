using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// Base of each engine's own settings, which travel as JSON in <see cref="IOCROptions.EngineOptions"/>.
    /// </summary>
    [DataContract]
    public abstract class BaseEngineOptions
    {
        /// <summary>The JSON form that <see cref="EngineOptionsHelper.Deserialize{T}"/> reads back.</summary>
        public string Serialize()
        {
            using (var ms = new System.IO.MemoryStream())
            {
                new System.Runtime.Serialization.Json.DataContractJsonSerializer(GetType()).WriteObject(ms, this);
                return System.Text.Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
