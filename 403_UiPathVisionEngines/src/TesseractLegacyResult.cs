/*
 * Immutable bundle of one recognition: plain text, hOCR body markup (empty without word
 * extraction), per-symbol characters with blank separators, and page orientation, which defaults
 * to PageUp.
 */
using Tesseract;

namespace UiPath.Vision.Engines
{
    internal class TesseractLegacyResult
    {
        public readonly string Text;
        public readonly string HOCRText;
        public readonly TesseractCharacter[] Characters;
        public readonly Orientation PageOrientation;

        public TesseractLegacyResult(string text, string hOCRText, TesseractCharacter[] characters, Orientation pageOrientation = Orientation.PageUp)
        {
            Text = text;
            HOCRText = hOCRText;
            Characters = characters;
            PageOrientation = pageOrientation;
        }
    }
}
