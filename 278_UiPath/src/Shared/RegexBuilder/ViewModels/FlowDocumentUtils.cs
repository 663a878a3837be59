/*
 * Converts character offsets of regex matches, found in the plain text of a FlowDocument, into
 * TextPointer symbol offsets. GetRunsAndTextCountPerParagraphCumulative builds a per-paragraph
 * table of run counts and text lengths. AdjustMatches uses that table to shift each match start
 * and end by two symbols for every Run before the position, since a Run's opening and closing tags
 * each count as one offset. Both calls must use the same document, because GetOffsetFor reads its
 * paragraphs again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class FlowDocumentUtils
    {
        private readonly FlowDocument _document;

        public FlowDocumentUtils(FlowDocument document)
        {
            _document = document;
        }

        public List<Tuple<int, int, int>> GetRunsAndTextCountPerParagraphCumulative()
        {
            var toRet = new List<Tuple<int, int, int>>();
            foreach (var block in _document.Blocks)
            {
                if (block is Paragraph paragraph)
                {
                    var runs = 0;
                    var strLength = 2; // AddParagraph adds CR+LF to the end, so 2 extra symbols
                    foreach (var inline in paragraph.Inlines)
                    {
                        if (inline is Run run)
                        {
                            runs++;
                            strLength += run.Text.Length;
                        }
                    }

                    var cumulativeRuns = toRet.Any() ? toRet.Last().Item2 : 0;
                    var cumulativeTextLength = toRet.Any() ? toRet.Last().Item3 : 0;

                    // Each tuple is (runs in this paragraph, runs up to and including it, text
                    // length up to and including it); e.g. paragraphs "ab" and "cd"+"e" give
                    // (1,1,4) and (2,3,9).
                    toRet.Add(Tuple.Create(runs, runs + cumulativeRuns, strLength + cumulativeTextLength));
                }
            }

            return toRet;
        }

        public void AdjustMatches(List<RegExMatchPosition> foundMatchPositions, List<Tuple<int, int, int>> runsAndTextCount)
        {
            if (!runsAndTextCount.Any())
            {
                return;
            }

            // Carried across matches so each search resumes at the previous paragraph; this relies
            // on match positions arriving in ascending order.
            var currentParagraph = 0;

            foreach (var match in foundMatchPositions)
            {
                var currentIndex = match.Start;

                currentParagraph = GetCurrentParagraph(currentIndex, runsAndTextCount, currentParagraph);
                match.Start += GetOffsetFor(currentIndex, runsAndTextCount, currentParagraph);

                currentIndex = match.End;
                currentParagraph = GetCurrentParagraph(currentIndex, runsAndTextCount, currentParagraph);
                match.End += GetOffsetFor(currentIndex, runsAndTextCount, currentParagraph);
            }
        }

        private static int GetCurrentParagraph(int index,
            List<Tuple<int, int, int>> runsAndTextCount, int paragraphToStartSearch)
        {
            // Picks the first paragraph whose cumulative text end lies past index; an index beyond
            // all of them falls back to the last paragraph, and -1 comes only from an empty table,
            // which AdjustMatches rules out first.
            while (paragraphToStartSearch < runsAndTextCount.Count)
            {
                if (runsAndTextCount[paragraphToStartSearch].Item3 > index)
                {
                    return paragraphToStartSearch;
                }
                paragraphToStartSearch++;
            }

            return runsAndTextCount.Count > 0 ? runsAndTextCount.Count - 1 : -1;
        }

        private int GetOffsetFor(int matchIndex, List<Tuple<int, int, int>> runsAndTextCount, int currentParagraph)
        {
            var runsInCurrentParagraph = runsAndTextCount[currentParagraph].Item1;

            var addedRunsUpToThisParagraph = currentParagraph == 0
                ? 0
                : runsAndTextCount[currentParagraph - 1].Item2;

            // With one run or none, no run of this paragraph precedes the index, so only the runs
            // of earlier paragraphs count.
            if (runsInCurrentParagraph <= 1)
            {
                return addedRunsUpToThisParagraph * 2;
            }

            var blocks = _document.Blocks
                .Where(b => b is Paragraph)
                .WhereNotNull();

            if (blocks.Count() <= currentParagraph)
            {
                return 0;
            }

            var runsInThisParagraph = ((Paragraph)blocks.ElementAt(currentParagraph))
                .Inlines.Select(i => i as Run)
                .WhereNotNull();

            var currentRun = 0;
            var countUpToCurrentRun = 0;
            var textCountUpToThisParagraph = currentParagraph == 0
                ? 0
                : runsAndTextCount[currentParagraph - 1].Item3;

            // Makes matchIndex relative to this paragraph, then counts the runs that end at or
            // before it; e.g. runs "ab" and "cde", one earlier run, cumulative length 4, index 7:
            // relative 3, one run passed, result (1+1)*2 = 4.
            matchIndex -= textCountUpToThisParagraph;
            foreach (var run in runsInThisParagraph)
            {
                countUpToCurrentRun += run.Text.Length;
                if (matchIndex < countUpToCurrentRun)
                {
                    break;
                }
                currentRun++;
            }

            return (addedRunsUpToThisParagraph + currentRun) * 2;
        }
    }
}
