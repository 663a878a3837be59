/*
 * Converts OCR results from an older engine's output object into the current OcrActivityResult.
 * Members are read through dynamic binding, so the older type need not be referenced at compile
 * time. ImplementsIOCROutput picks out such objects, and AsNew copies text, confidence and skew
 * angle, then maps every word and character entry into new contract objects.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts;

namespace UiPath.IntelligentOCR.Activities.Digitization
{
    internal static class LegacyIOCROutputExtensions
    {
        /// <summary>
        /// Check if the IOCROutput interface is implemented by the type ignoring of the namespace
        /// </summary>
        internal static bool ImplementsIOCROutput(this System.Type type)
        {
            // Matches any interface whose simple name contains this text, whatever its namespace.
            return type.GetInterfaces().Any(i => i.Name.Contains("IOCROutput"));
        }

        internal static OcrActivityResult AsNew(this object legacyOutput)
        {
            // Member lookups below bind at run time, so a missing member throws then rather than
            // failing to compile.
            dynamic output = legacyOutput;
            System.Collections.Generic.List<OCRWord> words = ExtractWords(output);
            System.Collections.Generic.List<OCRCharacter> characters = ExtractCharacters(output);

            return new OcrActivityResult(output.Text, words, output.Confidence, output.SkewAngle, characters);
        }

        private static System.Collections.Generic.List<OCRWord> ExtractWords(dynamic output)
        {
            var words = new List<OCRWord>();
            var textInfo = output.TextInfo;

            // An empty TextInfo yields an empty word list.
            foreach (var wi in textInfo)
            {
                words.Add(MapTextInfo(wi));
            }
            return words;
        }

        private static OCRWord MapTextInfo(dynamic textInfo)
        {
            var result = new OCRWord { Text = textInfo.Text, Rectangle = textInfo.Rectangle, Confidence = textInfo.Confidence };
            return result;
        }

        private static System.Collections.Generic.List<OCRCharacter> ExtractCharacters(dynamic output)
        {
            var characters = new List<OCRCharacter>();
            var characterInfo = output.Characters;

            foreach (var ci in characterInfo)
            {
                characters.Add(MapCharacter(ci));
            }
            return characters;
        }

        private static OCRCharacter MapCharacter(dynamic c)
        {
            // Style is cast through int, so the old enum carries over by numeric value, not by
            // name.
            var character = new OCRCharacter
            {
                Confidence = c.Confidence,
                Box = c.Box,
                Character = c.Character,
                FontFamily = c.FontFamily,
                FontSize = c.FontSize,
                Style = (FontStyles)(int)c.Style
            };
            return character;
        }
    }
}
