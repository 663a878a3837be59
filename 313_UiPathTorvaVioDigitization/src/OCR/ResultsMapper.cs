/*
 * Converts one OCR engine result plus detected tables into a RawPage. Characters pass through a
 * validity filter, then each becomes a raw token with a box, confidence, word index and a font
 * context drawn from a per-page cache. Tables and original words are mapped alongside, and the
 * skew angle goes into the OCR tokenization context.
 */
using System;
using System.Collections.Immutable;
using System.Drawing;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Digitization.PDF.Tables;
using UiPath.TorvaVio.Digitization.Tokenization;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.Language;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.TableProcessing;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.OCR
{
    internal static class ResultsMapper
    {
        internal static RawPage CreatePage(OcrResult result, TableProcessingResult ocrTables, string correlationId)
        {
            Check.NotNull(result, "OcrResult should not be null");


            using (var cache = new TokenContextCache())
            {
                // Characters failing Token.IsValidToken are dropped. The cache is shared by every
                // token of this page and disposed when the page is built.
                var tokens = result.Characters.Where(c => Token.IsValidToken(c.Char)).Select(c => CreateToken(c, cache)).ToImmutableArray();
                var tableResults = OcrTableAnalyzer.MapProcessingResult(ocrTables);
                var originalWords = result.Words.Select(w => new OriginalWord(w.Text, w.Box, w.Polygon)).ToImmutableArray();
                // The page is created with 0 as its first argument; the TIFF path in OcrTokenizer
                // sets the real index afterwards through WithPageNumber.
                return new RawPage(0, result.Width, result.Height, tokens, TokenizationContext.OcrContext(result.SkewAngle), tableResults, originalWords);
            }
        }

        private static RawToken CreateToken(OcrCharacter token, TokenContextCache cache)
        {
            var box = Box.CreateUnchecked(token.Top, token.Left, token.Width, token.Height);
            var context = Convert(token.Context, cache);
            return new RawToken(Tokenization.Token.Create(token.Char, box, token.Context.Confidence, token.WordIndex), context);
        }

        private static TokenContext Convert(OcrContext ocrContext, TokenContextCache cache)
        {
            // A confidence of -1 means the character has no usable context, so it gets
            // TokenContext.None instead of a cached font context.
            if (Math.Abs(ocrContext.Confidence - (-1)) < float.Epsilon)
            {
                return TokenContext.None;
            }
            // OCR gives no font name, so the empty string is used; the OCR font style is cast
            // directly to the document model's FontStyle enum.
            return cache.GetContext(string.Empty, ocrContext.FontSize, (UiPath.TorvaVio.Data.DocumentModel.FontStyle)ocrContext.FontStyle, ocrContext.Rotation);
        }
    }
}
