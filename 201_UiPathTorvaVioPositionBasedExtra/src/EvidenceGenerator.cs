/*
 * Picks landmark words from a page as template evidence. The page is cut into a grid, and from
 * each cell of the top two rows the tallest long-enough words outside the exclusion areas are
 * kept. GenerateEvidence drives the split and selection and joins the cells in a fixed order.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;

namespace UiPath.TorvaVio.PositionBasedExtraction
{
    internal class EvidenceGenerator : IEvidenceGenerator
    {
        /// <summary>
        /// The first row gives up to 10 words per cell and the second up to 2, so at most 24 words
        /// come back.
        /// </summary>
        private const int WordsToTakeInTheUpperCells = 10;
        private const int WordsToTakeInBottomCells = 2;
        private const int MinWordLength = 4;
        public ImmutableArray<TokenTemplate> GenerateEvidence(TokenizedPage page, ImmutableArray<Box> exclusionAreas)
        {
            var finalWordList = ImmutableArray.CreateBuilder<TokenTemplate>();
            // Three rows are built but only rows 0 and 1 are read, so words in row 2 never become
            // evidence.
            var pageCells = SplitPage(page, rows: 3, columns: 2);
            // row 0
            var topLeftBestWords = GetBestWords(pageCells[0][0], exclusionAreas, WordsToTakeInTheUpperCells);
            var topRightBestWords = GetBestWords(pageCells[0][1], exclusionAreas, WordsToTakeInTheUpperCells);
            // row 1
            var bottomLeftBestWords = GetBestWords(pageCells[1][0], exclusionAreas, WordsToTakeInBottomCells);
            var bottomRightBestWords = GetBestWords(pageCells[1][1], exclusionAreas, WordsToTakeInBottomCells);
            // The order is top-left, top-right, then second-row left and right, with each cell's
            // words tallest first.
            finalWordList.AddRange(topLeftBestWords);
            finalWordList.AddRange(topRightBestWords);
            finalWordList.AddRange(bottomLeftBestWords);
            finalWordList.AddRange(bottomRightBestWords);
            return finalWordList.ToImmutableArray();
        }
        private IReadOnlyList<TokenTemplate> GetBestWords(IReadOnlyList<TokenizedWord> wordList,
            ImmutableArray<Box> exclusionAreas, int wordsToTake)
        {
            // Only words of five or more characters pass, because the test is strictly greater
            // than MinWordLength. Any overlap with an exclusion box drops a word, and the tallest
            // words win the limited slots.
            return wordList
                .Where(w => w.Text.Length > MinWordLength &&
                            !exclusionAreas.Any(e => e.Intersects(w.Box)))
                .OrderByDescending(w => w.Box.Height)
                .Take(wordsToTake)
                .Select(w => new TokenTemplate(w.Text, w.Box)).ToList();
        }
        private IReadOnlyList<TokenizedWord>[][] SplitPage(TokenizedPage page, int rows, int columns)
        {
            var wordListArray = new List<TokenizedWord>[rows][];

            // On a page 900 high and 600 wide, cells are 300 by 300, and row 1's cells begin 300
            // along the height.
            double cellHeight = page.Size.Height / rows;
            double cellWidth = page.Size.Width / columns;
            for (int row = 0; row < rows; row++)
            {
                wordListArray[row] = new List<TokenizedWord>[columns];

                for (int column = 0; column < columns; column++)
                {
                    var cell = Box.CreateUnchecked(row * cellHeight,
                        column * cellWidth,
                        cellWidth, cellHeight);
                    // Each cell scans every word of the page again and keeps those whose box the
                    // cell contains.
                    wordListArray[row][column] = page.Sections.SelectMany(s => s.WordGroups)
                        .SelectMany(g => g.Words).Where(w => cell.Contains(w.Box)).ToList();
                }
            }

            return wordListArray;
        }
    }
}
