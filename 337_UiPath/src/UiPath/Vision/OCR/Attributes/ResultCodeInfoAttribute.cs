using System;

namespace UiPath.Vision.OCR.Attributes
{
    /// <summary>
    /// Marks an <see cref="OCRResultCode"/> member as an error raised by the OCR engine itself.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ResultCodeInfoAttribute : Attribute
    {
        public ResultCodeInfoAttribute(bool engineError)
        {
            EngineError = engineError;
        }

        public bool EngineError { get; }
    }
}
