/*
 * Serializable Nuance engine options that add an SDK path to the base options.
 */
using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    [DataContract]
    public class NuanceOptions : BaseEngineOptions
    {
        [DataMember]
        public string SdkPath { get; set; }
    }
}
