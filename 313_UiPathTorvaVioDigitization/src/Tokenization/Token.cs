using Newtonsoft.Json;
using System.Diagnostics;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    [DebuggerDisplay("{" + nameof(Char) + "}")]
    internal struct Token
    {
        public readonly char Char;

        public readonly Box Box;

        public readonly float OcrConfidence;

        public readonly int WordIndex;

        /// <summary>
        /// Singleton representing inferred space characters between words.
        /// </summary>
        internal static readonly Token Space = new Token(' ', Box.None, 1, -1);

        [JsonConstructor]
        private Token(char @char, Box box, float ocrConfidence, int wordIndex)
        {
            Char = @char;
            Box = box;
            OcrConfidence = ocrConfidence;
            WordIndex = wordIndex;
        }

        /// <summary>
        /// Keeps character, confidence and word index; only the box changes.
        /// </summary>
        public Token WithBox(Box box)
        {
            return new Token(Char, box, OcrConfidence, WordIndex);
        }

        public static bool IsValidToken(char @char)
        {
            return !(char.IsWhiteSpace(@char) || char.IsControl(@char));
        }

        /// <summary>
        /// Rejects whitespace and control characters, so only the Space singleton can carry a blank
        /// character.
        /// </summary>
        public static Token Create(char @char, Box box, float ocrConfidence = 1, int wordIndex = -1)
        {
            if (!IsValidToken(@char))
            {
                throw new System.InvalidOperationException("Can't create token with whitespace or control character.");
            }

            // Normalization runs after validation, so the stored Char may differ from the input,
            // e.g. a curly quote becomes '"'.
            return new Token(Normalize(@char), box, ocrConfidence, wordIndex);
        }

        public bool IsSpace()
        {
            return this.Char == Space.Char && this.Box == Space.Box;
        }

        // Sometimes, OCR engines will read special Unicode characters, especially opening and closing quotation marks,
        // but also apostrophes and dashes.
        // That's why we normalize OCR output in the Tokenizer by replacing some special quote,
        // dash and bullet characters.
        private static char Normalize (char @char)
        {
            switch (@char)
            {
                case '“':
                case '”':
                    return '\"';

                case '—':
                case '–':
                case '‐':
                    return '-';

                case '’':
                case '‘':
                    return '\'';

                case '•':
                    return '*';

                default:
                    return @char;
            }
        }
    }
}
