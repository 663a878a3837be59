using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.OCR.Contracts.DataContracts;
using UiPath.OCR.Contracts.Extensions;

namespace UiPath.OCR.Contracts;

/// <summary>
/// This class will contain data related to a word in the result from an OCR activity.
/// </summary>
[Obsolete("Please use Word.")]
public class OCRWord
{
    public string Text { get; set; }

    /// <summary>
    /// FromWord derives this from PolygonPoints, or uses Rectangle.Empty when there are none.
    /// </summary>
    public Rectangle Rectangle { get; set; }

    public PointF[] PolygonPoints { get; set; }

    public int Confidence { get; set; }

    public TextType TextType { get; set; }

    /// <summary>
    /// Convert a <see cref="Word"/> to a <see cref="OCRWord"/>.
    /// </summary>
    /// <param name="word">A <see cref="Word"/> object.</param>
    internal static OCRWord FromWord(Word word)
    {
        if (word is null)
        {
            // A null word yields a null entry, which ends up in the list built by
            // OcrActivityResult.FromOCRResult.
            return null;
        }

        return new OCRWord()
        {
            Confidence = word.Confidence,
            Text = word.Text,
            PolygonPoints = word.PolygonPoints,
            Rectangle = word.PolygonPoints is not null && word.PolygonPoints.Any() ? word.PolygonPoints.ToRectangle() : Rectangle.Empty,
            TextType = word.TextType,
        };
    }

    /// <summary>
    /// Convert this <see cref="OCRWord" /> to an <see cref="Word" /> object.
    /// </summary>
    /// <param name="visionCharacters">A list of <see cref="OCRCharacter" /> objects to assign to this Word.</param>
    internal Word AsWord(IEnumerable<OCRCharacter> visionCharacters)
    {
        // Non-empty PolygonPoints win over Rectangle, so Rectangle is used only when there are no
        // points. Null characters give an empty array.
        return new Word()
        {
            Text = Text,
            PolygonPoints = PolygonPoints is not null && PolygonPoints.Any() ? PolygonPoints : Rectangle.ToPointFArray(),
            Confidence = Confidence,
            Characters = visionCharacters is null ? new List<OCRCharacter>().Select(c => c.AsCharacter()).ToArray() : visionCharacters.Select(c => c.AsCharacter()).ToArray(),
            TextType = TextType,
        };
    }
}
