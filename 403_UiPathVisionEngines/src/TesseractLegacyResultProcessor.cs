/*
 * Turns a TesseractLegacyResult into an OCROutput. With no characters, only the plain text is
 * returned. Otherwise an average confidence is computed and, when word extraction is on, two views
 * are built: word-level TextInfo entries grouped from the symbol list between blank separators,
 * and character-level VisionCharacters laid out from the hOCR word nodes. The hOCR characters are
 * then paired in order with the symbol list, after multi-letter symbols are split, to take their
 * confidence and box. Spaces between words get a box and a confidence from their neighbours, and
 * the page orientation becomes the rotation of every character.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using NLog;
using Tesseract;
using UiPath.OCR.Core;
using UiPath.Vision.OCR;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Engines
{
    internal static class TesseractLegacyResultProcessor
    {
        public const char EmptySpace = ' ';

        internal static OCROutput Process(OCROptions options, TesseractLegacyResult tesseractResult, CancellationToken ct)
        {
            ct.ThrowIfCancellationRequested();

            // A null or empty character list gives an output with only the plain text: no
            // confidence, words or characters.
            if (tesseractResult.Characters == null || !tesseractResult.Characters.Any())
                return new OCROutput(tesseractResult.Text);

            try
            {
                // If every character is whitespace, Average has no elements and throws; the catch
                // below wraps that as EXTENSION_UNEXPECTED_EXCEPTION.
                var confidence = GetAverageConfidence(tesseractResult.Characters);
                var (textB, wordsB) = ExtractWords(options, tesseractResult);
                return new OCROutput(tesseractResult.Text, textB, wordsB, confidence);
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex, "Error processing tesseract results");
                throw new OCRException(OCRResultCode.EXTENSION_UNEXPECTED_EXCEPTION, ex);
            }
        }

        private static (ICollection<TextInfo>, ICollection<VisionCharacter>) ExtractWords(OCROptions options, TesseractLegacyResult tesseractResult)
        {
            // Both collections are null when word extraction is off.
            if (!options.ExtractWords)
            {
                return (null, null);
            }

            var textInfoCollection = new List<TextInfo>();
            var textBuilder = new StringBuilder();

            var wordRectangle = Rectangle.Empty;
            double totalConfidence = 0;

            foreach (TesseractCharacter tesseractCharacter in tesseractResult.Characters)
            {
                // A whitespace symbol closes the open word and resets the builder, box and
                // confidence sum.
                if (string.IsNullOrWhiteSpace(tesseractCharacter.Text) && textBuilder.Length > 0)
                {
                    // Word confidence is the sum divided by the number of text characters, not
                    // symbols: symbols "f" at 90 and "fi" at 60 give 150 / 3 = 50.
                    textInfoCollection.Add(new TextInfo(textBuilder.ToString(), wordRectangle, (int)(totalConfidence / textBuilder.Length)));
                    textBuilder.Clear();
                    wordRectangle = Rectangle.Empty;
                    totalConfidence = 0;
                }
                else
                {
                    textBuilder.Append(tesseractCharacter.Text);
                    totalConfidence += tesseractCharacter.Confidence;
                    // The first box is taken as it is because a union with Rectangle.Empty would
                    // stretch the word box to the origin (0,0).
                    wordRectangle = wordRectangle.IsEmpty
                                        ? tesseractCharacter.Region
                                        : Rectangle.Union(wordRectangle, tesseractCharacter.Region);
                }
            }

            // Adds a word still open when the list does not end in a separator.
            if (textBuilder.Length > 0)
            {
                var lastTextInfo = new TextInfo(textBuilder.ToString(), wordRectangle, (int)(totalConfidence / textBuilder.Length));

                textInfoCollection.Add(lastTextInfo);
            }
            
            var rotation = GetCharacterRotation(tesseractResult.PageOrientation);

            var visionCharacters = GetCharactersFromHOCRText(
                tesseractResult.HOCRText,
                tesseractResult.Characters,
                rotation);

            // Sets rotation again on every character, including the spaces that were created
            // without it.
            visionCharacters.ForEach(c => { c.Rotation = rotation; });

            return (textInfoCollection, visionCharacters);
        }

        private static OCRRotation GetCharacterRotation(Orientation pageOrientation)
        {
            switch (pageOrientation)
            {
                case Orientation.PageRight:
                    return OCRRotation.Clockwise90;

                case Orientation.PageDown:
                    return OCRRotation.Clockwise180;

                case Orientation.PageLeft:
                    return OCRRotation.Clockwise270;

                default:
                    return OCRRotation.NoRotation;
            }
        }

        private static int GetAverageConfidence(TesseractCharacter[] characters)
        {
            // Blank separators have whitespace text and confidence 0, so they are left out of the average.
            return (int)characters.Where((TesseractCharacter c) => !string.IsNullOrWhiteSpace(c.Text)).Average(ch => ch.Confidence);
        }

        private static List<VisionCharacter> GetCharactersFromHOCRText(
            string hocrText,
            IEnumerable<TesseractCharacter> tesseractCharacters,
            OCRRotation rotation)
        {
            // Empty hOCR, for example when the wrapper did not extract words, gives no characters.
            if (string.IsNullOrWhiteSpace(hocrText))
            {
                return new List<VisionCharacter>();
            }

            // The queue is consumed one entry per hOCR character in NormalizeCharacters.
            var charQueue = new Queue<TesseractCharacter>(
                SplitTesseractCharactersIfMultipleChars(tesseractCharacters));

            var textSplit = GetWordNodes(hocrText)
                                .Select(node => new
                                       {
                                           text = node.InnerText,
                                           metadata = node.Attributes?["title"].Value.Split(';')
                                       })
                                .ToArray();

            var characters = new List<VisionCharacter>();
            for (var i = 0; i < textSplit.Length; i++)
            {
                var wordNode = textSplit[i];
                var rectangle = ComputeWordRectangle(wordNode.metadata);
                // The word index i is passed on with the text, box and rotation.
                var wordChars = CharacterExtractionUtils.GetCharactersFromWordAndRectangle(wordNode.text, 
                                                rectangle,
                                                i,
                                                rotation);
                foreach (VisionCharacter wordChar in wordChars)
                {
                    // Font size is set only when the value parses as an integer; the font family
                    // is always set, with underscores shown as spaces, and is empty when missing.
                    if (int.TryParse(GetMetadataValue(wordNode.metadata, "x_fsize"), out var fontSize))
                        wordChar.FontSize = fontSize;
                    wordChar.FontFamily = GetMetadataValue(wordNode.metadata, "x_font").Replace('_', ' ');
                }
                characters.AddRange(wordChars);

                //Add space after every hocr words
                var lastChar = characters.Last();
                // A space follows every word, including the last one, which is removed again
                // below.
                characters.Add(new VisionCharacter()
                {
                    Character = ' ',
                    Confidence = 100,
                    FontFamily = lastChar.FontFamily,
                    FontSize = lastChar.FontSize,
                    Box = RectangleF.Empty
                });
            }


            // Remove last space.
            characters = characters.Any()
                ? characters.Take(characters.Count - 1).ToList()
                : characters;

            // Pairing assumes the hOCR characters and the split symbol queue line up one to one,
            // with the word separators in the symbol list matching the spaces added here; if the
            // queue runs out, Dequeue throws and Process wraps the error.
            NormalizeCharacters(characters, charQueue);

            return characters;
        }

        private static IEnumerable<TesseractCharacter> SplitTesseractCharactersIfMultipleChars(IEnumerable<TesseractCharacter> tesseractCharacters)
        {
            foreach (var tessCh in tesseractCharacters)
            {
                var charLength = tessCh.Text.Length;
                if (charLength > 1)
                {
                    var left = tessCh.Region.Left;
                    // Integer division splits the region evenly: "fi" in a 30 px region gives two
                    // 15 px boxes, while in a 31 px region the last pixel is left uncovered.
                    var splitWidth = tessCh.Region.Width / charLength;

                    foreach (var symbol in tessCh.Text)
                    {
                        yield return new TesseractCharacter(
                            symbol.ToString(),
                            tessCh.Confidence,
                            Rectangle.FromLTRB(left, tessCh.Region.Top, left + splitWidth, tessCh.Region.Bottom));
                        left += splitWidth;
                    }
                }
                else
                {
                    yield return tessCh;
                }
            }
        }

        private static RectangleF ComputeWordRectangle(string[] metadata)
        {
            try
            {
                // Takes the first entry containing "bbox"; the tokens after the keyword are left,
                // top, right and bottom.
                var valueWithBrackets =
                    metadata.FirstOrDefault(w => w.IndexOf("bbox", StringComparison.OrdinalIgnoreCase) != -1);

                var values = valueWithBrackets?.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries)
                                              .Skip(1)
                                              .Select(float.Parse)
                                              .ToArray();

                // A missing bbox gives an empty rectangle, and fewer than four numbers or a parse
                // failure reach the catch, which also returns an empty rectangle.
                return values == null
                           ? RectangleF.Empty
                           : RectangleF.FromLTRB(values[0], values[1], values[2], values[3]);
            }
            catch (Exception privateEx)
            {
                LogManager.GetCurrentClassLogger()
                          .Warn(privateEx, "Error trying to compute rectangle from Hocr bbox metadata property." +
                                           $"Metadata Attr: {string.Join(",", metadata)}.");
                return RectangleF.Empty;
            }
        }

        private static XmlNode[] GetWordNodes(string hocrText)
        {
            // The body markup can hold several top-level elements, so it is put under a single
            // hocr root before it is parsed as XML.
            var doc = new XmlDocument
                      {
                          InnerXml = "<hocr></hocr>",
                          DocumentElement =
                          {
                              InnerXml = hocrText
                          }
                      };

            // Selects, in document order, every element at any depth whose class is exactly
            // ocrx_word.
            var xPathQuery = @"//*[@class='" + @"ocrx_word" + @"']";
            return doc.SelectNodes(xPathQuery)?.Cast<XmlNode>().ToArray() ?? new XmlNode[0];
        }

        private static string GetMetadataValue(string[] metadatas, string propertyName)
        {
            try
            {
                // The first entry that contains the property name, matched case-insensitively, is
                // used, and its second token is returned: " x_fsize 12" gives "12".
                var metadataLine = metadatas.FirstOrDefault(m => m.IndexOf(propertyName, StringComparison.InvariantCultureIgnoreCase) != -1);
                if (!string.IsNullOrWhiteSpace(metadataLine))
                {
                    return metadataLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)[1];
                }
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Warn(ex, $"Exception while getting metadata property {propertyName} form hocr attribute. Attrib value: {string.Join(",", metadatas)}.");
            }

            return string.Empty;
        }

        private static void NormalizeCharacters(List<VisionCharacter> characters, Queue<TesseractCharacter> charQueue)
        {
            // Every character, spaces included, takes its queue partner's confidence; the box is
            // replaced only when the partner's region is not empty, so a separator keeps the hOCR
            // box.
            foreach (VisionCharacter visionChar in characters)
            {
                var tesseractChar = charQueue.Dequeue();
                visionChar.Confidence = (int)tesseractChar.Confidence;

                if (tesseractChar.Region != Rectangle.Empty)
                {
                    visionChar.Box = tesseractChar.Region;
                }
            }

            for (var i = 0; i < characters.Count; i++)
            {
                var currentCh = characters[i];

                // if current character is a space and is between words (at least one character in the middle)
                if (currentCh.Character == EmptySpace && i > 0 && i < characters.Count - 1)
                {
                    var prevCh = characters[i - 1];
                    var nextCh = characters[i + 1];

                    // Normalize positioning for space chars. Workaround issue where space char is bigger than
                    // surrounding chars.
                    if (Math.Abs(prevCh.Box.Bottom - nextCh.Box.Bottom) < float.Epsilon)
                    {
                        currentCh.Box = RectangleF.FromLTRB(
                            prevCh.Box.Left,
                            (prevCh.Box.Top + nextCh.Box.Top) / 2,
                            nextCh.Box.Right,
                            (prevCh.Box.Bottom + nextCh.Box.Bottom) / 2);
                    }

                    // don't take into consideration confidence level for spaces chars. Hocr may extract bad confidence level for it.
                    // Workaround that takes way too long for performance reasons (hocr render of confidencelevel 0 seems to be slow)
                    currentCh.Confidence = (prevCh.Confidence + nextCh.Confidence) / 2;
                }
            }
        }
    }
}
