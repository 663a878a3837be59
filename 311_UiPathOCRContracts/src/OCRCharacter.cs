using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts.DataContracts;
using UiPath.OCR.Contracts.Extensions;

namespace UiPath.OCR.Contracts;

/// <summary>
/// This class will contain data related to a character in the result from an OCR activity.
/// </summary>
[Obsolete("Please use Character.")]
public class OCRCharacter
{
    public char Character { get; set; }

    public RectangleF Box { get; set; }

    public int Confidence { get; set; }

    public string FontFamily { get; set; }

    public int FontSize { get; set; }

    public FontStyles Style { get; set; }

    /// <summary>
    /// -1 means the character is tied to no word. AsOCRResult only keeps characters whose index
    /// matches a word position from 0 upward.
    /// </summary>
    public int WordIndex { get; set; } = -1;

    public OCRRotation Rotation { get; set; }

    /// <summary>
    /// Convert an <see cref="Character"/> to an <see cref="OCRCharacter"/>.
    /// </summary>
    /// <param name="character">An <see cref="Character"/> object.</param>
    internal static OCRCharacter FromCharacter(Character character)
    {
        // WordIndex stays -1 here, and FromWord assigns it. Box keeps only the rectangle from the
        // polygon points, so a round trip through AsCharacter returns rectangle corners.
        return new OCRCharacter
        {
            Confidence = character.Confidence,
            Character = character.Char,
            Box = character.PolygonPoints.ToRectangle(),
            FontSize = character.FontSize,
            FontFamily = character.FontFamily,
            Style = character.Style,
            Rotation = character.Rotation,
        };
    }

    /// <summary>
    /// Convert a list of <see cref="Word"/>s to a list of <see cref="OCRCharacter"/>s.
    /// </summary>
    /// <param name="ocrResultWords">A list of <see cref="Word"/> objects.</param>
    internal static ICollection<OCRCharacter> FromWord(ICollection<Word> ocrResultWords)
    {
        // A null list gives an empty mutable list, not null.
        if (ocrResultWords is null)
        {
            return Enumerable.Empty<OCRCharacter>().ToList();
        }

        var result = new List<OCRCharacter>();

        for (var wordIndex = 0; wordIndex < ocrResultWords.Count; wordIndex++)
        {
            var word = ocrResultWords.ElementAt(wordIndex);
            // Each word and its Characters must be non-null, or the loop throws.
            var characters = word.Characters;

            foreach (var character in characters)
            {
                var converted = FromCharacter(character);
                // Position in the input list: characters of the second word get 1.
                converted.WordIndex = wordIndex;
                result.Add(converted);
            }
        }

        return result;
    }

    /// <summary>
    /// Convert an <see cref="OCRCharacter"/> into a <see cref="Character"/>.
    /// </summary>
    internal Character AsCharacter()
    {
        // WordIndex is not carried over. Word membership comes from which Word's Characters array
        // receives the result.
        return new Character
        {
            Confidence = Confidence,
            PolygonPoints = Box.ToPointFArray(),
            Char = Character,
            FontFamily = FontFamily,
            FontSize = FontSize,
            Style = Style,
            Rotation = Rotation,
        };
    }
}
