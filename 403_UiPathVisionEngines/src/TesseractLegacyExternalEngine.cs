/*
 * Wraps the Tesseract .NET library for one engine instance. Initialize creates the native
 * TesseractEngine and records whether word extraction is wanted. Preprocess sets the whitelist and
 * blacklist variables, and also font info for hOCR when extracting words. Recognize processes one
 * image as a single text block and returns the plain text, the hOCR body markup when extracting
 * words, per-symbol characters with estimated boxes, and the page orientation. The word-extraction
 * flag therefore changes both the engine variables and what the result contains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Xml;
using Tesseract;
using UiPath.Vision.Core.Shared.Engines;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Engines
{
    internal class TesseractLegacyExternalEngine : ITesseractLegacyExternalEngine
    {
        private TesseractEngine _engine;
        private bool _extractWords;
        private bool _initialized;

        public bool Initialized => _initialized;

        public void Initialize(string dataPath, string language, bool extractWords)
        {
            _extractWords = extractWords;
            // If this constructor throws, _initialized stays false while _extractWords already
            // holds the new value.
            _engine = new TesseractEngine(dataPath, language, EngineMode.Default);
            _initialized = true;
        }

        public void Preprocess(GoogleOptions options)
        {
            // A null filter becomes an empty string, so the variable is always set, possibly to
            // empty.
            _engine.SetVariable("tessedit_char_whitelist", options.AllowedCharacters ?? string.Empty);
            _engine.SetVariable("tessedit_char_blacklist", options.DeniedCharacters ?? string.Empty);

            if (_extractWords)
            {
                _engine.SetVariable("hocr_font_info", "1");
            }

        }
        public TesseractLegacyResult Recognize(VisionImage image)
        {
            using (var pix = Pix.LoadFromMemory(image.ImageData))
            {
                using (var page = _engine.Process(pix, PageSegMode.SingleBlock))
                {
                    var text = page.GetText();
                    var hocrText = string.Empty;

                    if (_extractWords)
                    {
                        var xml = new XmlDocument();
                        // Page index 0 is used because each image is one page; only the inner
                        // markup of body is kept, and the result processor parses it again under
                        // its own root element.
                        xml.LoadXml(page.GetHOCRText(0));
                        hocrText = xml.GetElementsByTagName("body").Item(0).InnerXml;
                    }
                    var characters = GetCharacters(page);
                    var pageOrientation = GetPageOrientation(page);

                    return new TesseractLegacyResult(text, hocrText, characters, pageOrientation);
                }
            }
        }

        private static TesseractCharacter[] GetCharacters(Page page)
        {
            const PageIteratorLevel pageLevel = PageIteratorLevel.Symbol;
            var characters = new List<TesseractCharacter>();

            using (ResultIterator it = page.GetIterator())
            {
                // Buffers the symbols of the current word until its last symbol is reached.
                var currentWordChars = new List<(string Text, float Confidence)>();

                do
                {
                    var text = it.GetText(pageLevel);
                    var confidence = it.GetConfidence(pageLevel);

                    currentWordChars.Add((text, confidence));

                    // At a word's last symbol, its buffered symbols get boxes cut from the word
                    // box, followed by a blank separator with confidence 0 and an empty rectangle;
                    // a word without a bounding box adds nothing.
                    if (it.IsAtFinalOf(PageIteratorLevel.Word, pageLevel))
                    {
                        if (it.TryGetBoundingBox(PageIteratorLevel.Word, out var wordRectangle))
                        {
                            characters.AddRange(GetCharacters(currentWordChars, wordRectangle));
                            characters.Add(new TesseractCharacter(" ", 0, new Rectangle()));
                        }

                        currentWordChars.Clear();
                    }
                } while (it.Next(pageLevel));
            }

            return characters.ToArray();
        }

        private static IEnumerable<TesseractCharacter> GetCharacters(List<(string Text, float Confidence)> currentWordChars, Rect wordRectangle)
        {
            if (currentWordChars.Count == 0)
            {
                yield break;
            }

            var currentX = wordRectangle.X1;
            // The word width is split evenly and rounded up: a 50 px word of 3 symbols gives 17 px
            // boxes at X1, X1+17 and X1+34, so the last box ends one pixel past the word.
            var characterWidth = (int)Math.Ceiling(wordRectangle.Width / (float)currentWordChars.Count);
            foreach (var tesseractChar in currentWordChars)
            {
                yield return new TesseractCharacter(tesseractChar.Text, tesseractChar.Confidence,
                    new Rectangle(currentX, wordRectangle.Y1, characterWidth, wordRectangle.Height));
                currentX += characterWidth;
            }
        }

        private static Orientation GetPageOrientation(Page page)
        {
            try
            {
                // If layout analysis throws, the page is reported as PageUp so recognition still
                // returns.
                using (var layout = page.AnalyseLayout())
                {
                    layout.Begin();

                    var properties = layout.GetProperties();

                    return properties.Orientation;
                }
            }
            catch(Exception exception)
            {
                Trace.TraceWarning("Failed to determine page orientation", exception);

                return Orientation.PageUp;
            }
        }

        /// <summary>
        /// Calling it a second time does nothing because _engine is set to null; Initialized is not
        /// reset.
        /// </summary>
        public void Dispose()
        {
            if (_engine != null)
            {
                _engine.Dispose();
                _engine = null;
            }
        }
    }
}
