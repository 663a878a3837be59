/*
 * Serializable ABBYY engine options that add no members to the base engine options.
 */
using System.Runtime.Serialization;

namespace UiPath.Vision.OCR.Engine
{
    [DataContract]
    public class AbbyyOptions : BaseEngineOptions
    {
    }
}
