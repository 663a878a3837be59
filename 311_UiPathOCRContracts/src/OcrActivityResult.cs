/*
 * Holds an OCR result in an older shape, with words and a flat character list, and converts it to
 * and from DataContracts.OCRResult. FromOCRResult flattens each word's characters into one list
 * tagged with the word's position. AsOCRResult regroups them by that position so each converted
 * word gets its own characters back. Image hash, capabilities and model info are copied across in
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.OCR.Contracts;

/// <summary>
/// This class will wrap the API results that come from an OCR activity.
/// </summary>
[Obsolete("Please use OCRResult.")]
public class OcrActivityResult
{
    public string Text { get; }

    public ICollection<OCRWord> Words { get; }

    public int Confidence { get; }

    public float SkewAngle { get; }

    public ICollection<OCRCharacter> Characters { get; }

    public Contracts.DataContracts.OCRCapabilities OCRCapabilities { get; set; }

    public string ImageHash { get; set; }

    public Contracts.DataContracts.OcrModelInfo OcrModelInfo { get; set; }

    public OcrActivityResult(string text = null, ICollection<OCRWord> textInfo = null, int confidence = 0, float skewAngle = 0, ICollection<OCRCharacter> characters = null)
    {
        Text = text;
        Words = textInfo;
        Confidence = confidence;
        Characters = characters;
        SkewAngle = skewAngle;
        // Capabilities start as a fresh object, and FromOCRResult's initializer replaces it with
        // the source's value.
        OCRCapabilities = new DataContracts.OCRCapabilities();
    }

    internal static OcrActivityResult FromOCRResult(DataContracts.OCRResult ocrResult)
    {
        return new OcrActivityResult(ocrResult.Text, ocrResult.Words.Select(OCRWord.FromWord).ToList(), ocrResult.Confidence, ocrResult.SkewAngle, OCRCharacter.FromWord(ocrResult.Words))
        { ImageHash = ocrResult.ImageHash, OCRCapabilities = ocrResult.OCRCapabilities, OcrModelInfo = ocrResult.OcrModelInfo };
    }

    internal DataContracts.OCRResult AsOCRResult()
    {
        var convertedWords = new List<DataContracts.Word>();
        if (Words is not null)
        {
            // Characters sharing a WordIndex form one group. A null Characters list gives no
            // groups, and characters left at the default index -1 match no word and are dropped.
            var charactersGroupedByWord = (Characters ?? Enumerable.Empty<OCRCharacter>()).GroupBy(c => c.WordIndex).ToList();

            for (var i = 0; i < Words.Count; i++)
            {
                // Word i takes the group keyed i, so indexes 0,0,1 give word 0 two characters and
                // word 1 one. With no match, the null list makes AsWord assign an empty array.
                convertedWords.Add(Words.ElementAt(i).AsWord(charactersGroupedByWord.FirstOrDefault(g => g.Key == i)?.ToList()));
            }
        }

        return new DataContracts.OCRResult
        {
            Confidence = Confidence,
            Text = Text,
            Words = convertedWords.ToArray(),
            SkewAngle = SkewAngle,
            OCRCapabilities = OCRCapabilities,
            ImageHash = ImageHash,
            OcrModelInfo = OcrModelInfo,
        };
    }

    public static OcrActivityResult Empty { get; } = new OcrActivityResult(string.Empty, new List<OCRWord>(), 0, 0, new List<OCRCharacter>());
}
