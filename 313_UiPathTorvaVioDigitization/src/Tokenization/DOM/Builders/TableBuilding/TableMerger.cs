/*
 * Combines two table-detection results, one built from raw tokens and one from the canvas, into a
 * single TableBuildingResult. Merge returns whichever side is non-empty; otherwise MergeResults
 * settles each overlap between a raw table and canvas tables with IsBetterThan. It then adds the
 * canvas tables that clash with nothing already chosen. The paragraph tokens are rebuilt by
 * GetParagraphTokens: overlapping results drop the tokens claimed by the other side's chosen
 * tables, while results with no overlap keep only the tokens found in both.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;
using Math = System.Math;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding
{
    internal static class TableMerger
    {
        public static TableBuildingResult Merge(TableBuildingResult rawResult, TableBuildingResult canvasResult)
        {
            // An empty side contributes nothing, so the other result is returned unchanged,
            // including its own paragraph tokens.
            if (rawResult.TableSections.IsEmpty)
            {
                return canvasResult;
            }

            if (canvasResult.TableSections.IsEmpty)
            {
                return rawResult;
            }

            return MergeResults(rawResult, canvasResult);
        }

        private static TableBuildingResult MergeResults(TableBuildingResult rawResult, TableBuildingResult canvasResult)
        {
            // Despite the names, this builder only ever receives raw tables, and overlappedTables
            // below only ever receives canvas tables; GetParagraphTokens relies on that split.
            var selectedTables = ImmutableArray.CreateBuilder<ProcessedTable>() ;
            var overlappedTables = ImmutableArray.CreateBuilder<ProcessedTable>();

            var hadOverlap = false;

            foreach (var rawTable in rawResult.TableSections)
            {
                // A raw table that overlaps a canvas table already accepted for an earlier raw
                // table is dropped, so it cannot beat that canvas table later.
                if (overlappedTables.Any(t => rawTable.TableArea.IsOverlapping(t.TableArea)))
                {
                    continue;
                }

                var canvasOverlappedTables = canvasResult.TableSections.Where(t => rawTable.TableArea.IsOverlapping(t.TableArea)).ToImmutableArray();

                if (canvasOverlappedTables.IsEmpty)
                {
                    selectedTables.Add(rawTable);
                    continue;
                }

                hadOverlap = true;

                var hadBetterTable = false;

                // One canvas table that the raw table beats is enough to keep the raw table; it is
                // added once and the loop stops.
                foreach (var canvasTable in canvasOverlappedTables)
                {
                    if (rawTable.IsBetterThan(canvasTable))
                    {
                        selectedTables.Add(rawTable);
                        hadBetterTable = true;
                        break;
                    }
                }

                // The raw table lost to every overlapping canvas table, so all of those canvas
                // tables are taken, even ones that lost nothing to it.
                if (!hadBetterTable)
                {
                    overlappedTables.AddRange(canvasOverlappedTables);
                }
            }


            // Canvas tables untouched by the first pass are added only when they overlap neither
            // an accepted canvas table nor a kept raw table.
            foreach (var canvasTable in canvasResult.TableSections)
            {
                if (overlappedTables.Any(t => canvasTable.TableArea.IsOverlapping(t.TableArea)) == false &&
                    selectedTables.Any(t => canvasTable.TableArea.IsOverlapping(t.TableArea)) == false)
                {
                    overlappedTables.Add(canvasTable);
                }
            }

            // The combined list puts kept raw tables first, then accepted canvas tables.
            var tables = selectedTables.Concat(overlappedTables).ToImmutableArray();

            return new TableBuildingResult(GetParagraphTokens(rawResult, canvasResult, selectedTables.ToImmutable(), overlappedTables.ToImmutable(), hadOverlap), tables);
        }

        private static ImmutableArray<RawToken> GetParagraphTokens(TableBuildingResult rawResult, TableBuildingResult canvasResult, ImmutableArray<ProcessedTable> rawTables, ImmutableArray<ProcessedTable> canvasTables, bool hadOverlap)
        {
            // When tables competed, each side's paragraph tokens lose those whose box matches a
            // token inside the other side's chosen tables. The two lists are then joined with
            // boxes de-duplicated.
            if (hadOverlap)
            {
                var nonParagraphTokens = GetNonParagraphTokens(rawResult, canvasTables).ToImmutableArray();
                var canvasParagraphTokens = GetNonParagraphTokens(canvasResult, rawTables).ToImmutableArray();

                return RemoveDuplicates(nonParagraphTokens, canvasParagraphTokens).ToImmutableArray();
            }
            
            // With no competing tables, a paragraph token is kept only if both results hold a
            // token with the same box; the raw copy is the one returned.
            return GetDuplicates(rawResult.ParagraphTokens, canvasResult.ParagraphTokens).ToImmutableArray();

            IEnumerable<RawToken> GetDuplicates(ImmutableArray<RawToken> rawTokens, ImmutableArray<RawToken> canvasTokens)
            {
                foreach (var rawToken in rawTokens)
                {
                    foreach (var canvasToken in canvasTokens)
                    {
                        if (rawToken.Token.Box == canvasToken.Token.Box)
                        {
                            yield return rawToken;
                        }
                    }
                }
            }
        }
        private static IEnumerable<RawToken> GetNonParagraphTokens(TableBuildingResult result, ImmutableArray<ProcessedTable> selectedTables)
        {
            // Flattens every chosen table down to its tokens (table, word groups, words, tokens)
            // so paragraph tokens can be matched against them by box.
            var tableTokens = selectedTables.SelectMany(t => t.TableSection.WordGroups).SelectMany(g => g.Words).SelectMany(w => w.Tokens).ToImmutableArray();

            foreach (var paragraphToken in result.ParagraphTokens)
            {
                if (!tableTokens.Any(t => t.Box == paragraphToken.Token.Box))
                {
                    yield return paragraphToken;
                }
            }
        }

        private static IEnumerable<RawToken> RemoveDuplicates(ImmutableArray<RawToken> rawTokens, ImmutableArray<RawToken> canvasTokens)
        {
            // All raw tokens are kept; a canvas token is added only if no raw token has an equal
            // box.
            foreach (var token in rawTokens)
            {
                yield return token;
            }
            
            foreach (var canvasToken in canvasTokens)
            {
                if (!rawTokens.Any(t => t.Token.Box == canvasToken.Token.Box))
                {
                    yield return canvasToken;
                }
            }
        }

        /// <summary>
        /// Decides whether the raw table should win over one canvas table. When the two overlap
        /// with the 0.9 argument and their areas are within 10% of each other, the column count
        /// decides, and the raw table wins ties. Otherwise the larger area wins, and ties again go
        /// to the raw table. Example: raw area 100 and canvas area 95 give 95/100 = 0.95 ≥ 0.9. The
        /// raw table then wins if the canvas table has no more columns than it does.
        /// </summary>
        private static bool IsBetterThan(this ProcessedTable rawTable, ProcessedTable canvasTable)
        {
            if (canvasTable.TableArea.IsOverlapping(rawTable.TableArea, 0.9f))
            {
                // Smaller area over larger area, so the ratio is at most 1 whichever table is
                // bigger; the float cast avoids integer division.
                var sectionsDifferenceInArea = Math.Min(rawTable.TableArea.Area, canvasTable.TableArea.Area) / (float)Math.Max(rawTable.TableArea.Area, canvasTable.TableArea.Area);

                if (sectionsDifferenceInArea >= 0.9f)
                {
                    return canvasTable.NumberOfColumns <= rawTable.NumberOfColumns;
                }
            }

            return PrecisionComparer.GreaterOrEqual(rawTable.TableArea.Area, canvasTable.TableArea.Area);
        }
    }
}
