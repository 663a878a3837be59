/*
 * Tells whether an OCR result code counts as an engine error by reading the ResultCodeInfo
 * attribute on the enum member that the code names.
 */
using System.Runtime.Serialization.Json;
using UiPath.Vision.OCR.Attributes;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.OCR
{
    public static class OCRResultCodeExtensions
    {
        public static bool IsEngineError(this OCRResultCode ocrResultCode)
        {
            // The enum field is found by the value's member name.
            var fi = ocrResultCode.GetType().GetField(ocrResultCode.ToString());
            var attributes = (ResultCodeInfoAttribute[])fi.GetCustomAttributes(typeof(ResultCodeInfoAttribute), false);
            // A code without the attribute is not an engine error.
            if (attributes == null || attributes.Length == 0)
            {
                return false;
            }
            return attributes[0].EngineError;
        }
    }
}
