/*
 * Interprets text as a boolean answer string plus a confidence score.
 */
namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal interface IBooleanFieldInterpreter
    {
        string ExtractBooleanResult(string text);
        float GetExtractionConfidence(string text);
    }
}
