using System.Runtime.Serialization;
using UiPath.Vision.OCR.Attributes;

namespace UiPath.Vision.OCR
{
    [DataContract]
    public enum OCRResultCode
    {
        [EnumMember] Success = 0,
        [EnumMember] [ResultCodeInfo(true)] EngineError,
        [EnumMember] OCRCancelled,
        [EnumMember] NO_OCR_MODEL_DATA,
        [EnumMember] [ResultCodeInfo(true)] ENGINE_INITIALIZE_FAILED,
        [EnumMember] [ResultCodeInfo(true)] CAN_NOT_LOAD_NATIVE_OCR,
        [EnumMember] [ResultCodeInfo(true)] CAN_NOT_PROPERLY_PROCESS_TESSERACT_RESULT,
        [EnumMember] EXTENSION_UNEXPECTED_EXCEPTION,
        [EnumMember] [ResultCodeInfo(true)] MicrosoftCloudEngineError,
        [EnumMember] [ResultCodeInfo(true)] MicrosoftCloudEngineInitializationError,
        [EnumMember] [ResultCodeInfo(true)] UiPathOCRErrorRunningEngine,
        [EnumMember] [ResultCodeInfo(true)] UiPathOCRErrorInvalidResponse,
    }
}
