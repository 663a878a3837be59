/*
 * Declares the contract for returning a language code for text.
 */
namespace UiPath.TorvaVio.Language
{
    internal interface ILanguageDetector
    {
        string Detect(string text);
    }
}
