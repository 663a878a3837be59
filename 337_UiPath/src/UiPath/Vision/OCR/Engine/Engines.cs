namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// The OCR engines that an <see cref="OCROptions"/> can name; which of them can run on a
    /// machine is up to the caller's engine provider.
    /// </summary>
    public enum Engines
    {
        TESSERACT,
        MODI,
        GOOGLE,
        OP,
        Google,
        GoogleCloud,
        MicrosoftOCR,
        MicrosoftCloud,
        Nuance,
        ABBYYSDK,
        ABBYYCloud
    }
}
