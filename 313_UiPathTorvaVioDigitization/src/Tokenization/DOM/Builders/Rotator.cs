/*
 * Moves a page's tokens, OCR words and detected tables between a rotated coordinate frame and the
 * upright one, and maps finished sections back again. RotateIfNecessary takes the deskewed page
 * and rotates each token box and each word box and polygon with Rotate, using the unrotated width
 * and height. It rebuilds table grid lines by mirroring them and returns a new RawPage.
 * DerotateIfNecessary is the reverse step for built TokenSections: it calls DeRotate on token
 * boxes and word polygons. Rebuilt tokens and tables are stamped Rotation.Original, while
 * de-rotated sections record the rotation passed in.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class Rotator
    {
        public static RawPage RotateIfNecessary(
            RawPage deskewPage,
            ImmutableArray<RawToken> tokens,
            ImmutableArray<OriginalWord> words,
            Rotation rotation
        )
        {
            // Each token box is rotated against the unrotated page size, and RotateTokens resets
            // the token context's rotation to Original.
            var rotatedTokens =
                RotateTokens(tokens, b => b.Rotate(rotation, deskewPage.Width, deskewPage.Height));
            var rotatedWords = RotateIfNecessary(
                words,
                rotation,
                deskewPage
            );
            var tables = RotateIfNecessary(
                deskewPage.Tables,
                rotation,
                deskewPage
            );
            // Only CUC and CUCCUC swap the page dimensions, and every other value keeps them; for
            // example, a 600 x 800 page with CUC becomes 800 wide and 600 high.
            float rotatedWidth = rotation == Rotation.CUC || rotation == Rotation.CUCCUC
                ? deskewPage.Height
                : deskewPage.Width;
            float rotatedHeight = rotation == Rotation.CUC || rotation == Rotation.CUCCUC
                ? deskewPage.Width
                : deskewPage.Height;

            // PageNumber and Context carry over unchanged, while the page's Tables are replaced by
            // the rebuilt list.
            return new RawPage(deskewPage.PageNumber, rotatedWidth, rotatedHeight, rotatedTokens, deskewPage.Context, tables, rotatedWords);
        }

        private static ImmutableArray<TableProcessingResult> RotateIfNecessary(
            ImmutableArray<TableProcessingResult> tables,
            Rotation rotation,
            RawPage rawPage)
        {
            // Only tables detected under this same rotation are kept in the three rotating cases,
            // so a table whose Rotation differs is not in the result; the default case returns the
            // full input untouched.
            var tablesToBeRotated = tables.Where(t => t.Rotation == rotation).ToImmutableArray();
            switch (rotation)
            {
                case Rotation.CUC:
                    {
                        // Row positions are mirrored against the truncated page height and then
                        // reversed, so an ascending list stays ascending: with Height 1000, rows
                        // [100, 400, 900] become [900, 600, 100] and then [100, 600, 900]. The old
                        // columns go in the first argument and the mirrored rows in the second.
                        return ImmutableArray.CreateRange(
                            tablesToBeRotated,
                            (t, p) => new TableProcessingResult(
                                t.Columns,
                                t.Rows.Select(r => (int)p.Height - r).Reverse().ToImmutableArray(),
                                t.Confidence,
                                Rotation.Original),
                            rawPage
                        );
                    }
                case Rotation.CCC:
                    {
                        // Rows are mirrored against height and columns against width, and each
                        // list is reversed to keep ascending order; here the rows go first and the
                        // columns second.
                        return ImmutableArray.CreateRange(
                                tablesToBeRotated,
                                (t, p) => new TableProcessingResult(
                                    t.Rows.Select(r => (int)p.Height - r).Reverse().ToImmutableArray(),
                                    t.Columns.Select(c => (int)p.Width - c).Reverse().ToImmutableArray(),
                                    t.Confidence,
                                    Rotation.Original),
                                rawPage
                            );
                    }
                case Rotation.CUCCUC:
                    {
                        // Columns are mirrored against the truncated width and reversed, then
                        // passed first, with the unchanged rows second.
                        return ImmutableArray.CreateRange(
                            tablesToBeRotated,
                            (t, p) => new TableProcessingResult(
                                t.Columns.Select(c => (int)p.Width - c).Reverse().ToImmutableArray(),
                                t.Rows,
                                t.Confidence, Rotation.Original),
                            rawPage
                        );
                    }
                default:
                    // Any other rotation, including Original, returns the tables exactly as given.
                    return tables;
            }
        }

        /// <summary>
        /// Words use the same page width and height as the tokens, and a null polygon stays null
        /// through the null-conditional call.
        /// </summary>
        private static ImmutableArray<OriginalWord> RotateIfNecessary(ImmutableArray<OriginalWord> words, Rotation rotation, RawPage rawPage)
            => words.Select(w => new OriginalWord(
                    w.Text,
                    w.Box.Rotate(rotation, rawPage.Width, rawPage.Height),
                    w.Polygon?.Rotate(rotation, rawPage.Width, rawPage.Height)))
                .ToImmutableArray();

        private static ImmutableArray<RawToken> RotateTokens(
            ImmutableArray<RawToken> tokens,
            System.Func<Box, Box> rotateBox
        )
        {
            // Capacity equals tokens.Length and each input adds exactly one token, which
            // MoveToImmutable needs, because it throws when the count differs from the capacity.
            var result = ImmutableArray.CreateBuilder<RawToken>(tokens.Length);
            foreach (var token in tokens)
            {
                // Font size, name and style are kept, but the rotation becomes Original because
                // the box is now in upright coordinates.
                var context = new TokenContext(token.Context.FontSize,
                    token.Context.FontName,
                    token.Context.FontStyle,
                    Rotation.Original);

                var rotatedBox = rotateBox(token.Token.Box);
                // Only the box changes, and the character, OCR confidence and word index are
                // carried across.
                var rotatedToken = Token.Create(token.Token.Char, rotatedBox, token.Token.OcrConfidence, token.Token.WordIndex);

                result.Add(new RawToken(rotatedToken, context));
            }

            return result.MoveToImmutable();
        }

        /// <summary>
        /// Reverses the rotation for finished sections using the given page's width and height, and
        /// null polygons pass through as null.
        /// </summary>
        public static ImmutableArray<TokenSection> DerotateIfNecessary(
            ImmutableArray<TokenSection> rotatedSections,
            Rotation rotation,
            RawPage page
        )
            => DerotateSections(
                rotatedSections,
                b => b.DeRotate(rotation, page.Width, page.Height),
                p => p?.DeRotate(rotation, page.Width, page.Height),
                rotation
            );

        private static ImmutableArray<TokenSection> DerotateSections(
            ImmutableArray<TokenSection> rotatedSections,
            System.Func<Box, Box> derotateBox,
            System.Func<Polygon, Polygon> derotatePolygon,
            Rotation rotation
        )
        {
            var result = ImmutableArray.CreateBuilder<TokenSection>(rotatedSections.Length);
            foreach (var section in rotatedSections)
            {
                // Rebuilds the group, word and token tree level by level, keeping group types and
                // word line numbers. Tokens whose box width is zero are kept as they are instead
                // of being de-rotated, and each word's polygon goes through derotatePolygon.
                var groups = ImmutableArray.CreateRange(section.WordGroups,
                    wg => new TokenWordGroup(
                        ImmutableArray.CreateRange(wg.Words,
                            w => new TokenWord(
                                ImmutableArray.CreateRange(w.Tokens,
                                    t => t.Box.Width.IsZero() ? t : Token.Create(t.Char, derotateBox(t.Box), t.OcrConfidence, t.WordIndex)
                                ),
                                derotatePolygon(w.Polygon),
                                w.LineNumber
                            )
                        ), wg.Type)
                );

                // Table and flowing sections are recreated through their own factories, keeping
                // language and skew angle but recording the rotation passed in.
                result.Add(section.Type == SectionType.Table
                    ? TokenSection.Table(groups, section.Language, rotation, section.SkewAngle)
                    : TokenSection.Flowing(groups, section.Type, section.Language, rotation, section.SkewAngle));
            }

            return result.MoveToImmutable();
        }
    }
}
