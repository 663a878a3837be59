namespace UiPath.Vision.OCR
{
    public enum OCRProfile
    {
        Default,
        Neutral,
        Performance,
        Precision,
        SingleLine,
        CharacterMatrix,
    }
}
