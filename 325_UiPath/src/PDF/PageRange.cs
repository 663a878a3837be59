/*
 * Turns a page-range string such as "1-3, 5, 8-End" into zero-based page indexes, yielded lazily
 * in the order written. Each comma-separated part is "All", a single page, or a start-end pair in
 * which "End" means the page count. Duplicates and overlaps are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.PDF
{
    internal static class PageRange
    {
        private const string IndexSeparator = ",";
        private const string RangeSeparator = "-";
        public const string All = "All";
        private const string End = "End";

        public static IEnumerable<int> Parse(string pageRange, int pagesCount)
        {
            // Because this is an iterator, this check and every other exception below are raised
            // only when the result is first enumerated, not when Parse is called.
            if (string.IsNullOrWhiteSpace(pageRange))
            {
                throw new ArgumentException(nameof(pageRange));
            }

            foreach (var rawSubRange in pageRange.Split(new []{IndexSeparator}, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()))
            {
                if (rawSubRange.Equals(All, StringComparison.InvariantCultureIgnoreCase))
                {
                    for (var pageNo = 0; pageNo < pagesCount; pageNo++)
                    {
                        yield return pageNo;
                    }

                    continue;
                }

                // Empties are kept, so "3" gives a single element used as both start and end,
                // which makes one page a range of one. "2-4-6" uses only the first and last
                // elements, which gives 2 to 6. "5-" leaves an empty last element, and int.Parse
                // rejects it.
                var subRange = rawSubRange.Split(new[] { RangeSeparator }, StringSplitOptions.None).Select(s => s.Trim()).ToList();

                var startIndex = ParseRangeElement(subRange.First(), pagesCount);
                var lastIndex = ParseRangeElement(subRange.Last(), pagesCount);

                // Input is one-based, so a start of 0 or an end past pagesCount fails, as does a
                // reversed range. With 10 pages, "8-End" yields 7, 8, 9.
                if (lastIndex > pagesCount || startIndex <= 0 || lastIndex < startIndex)
                {
                    throw new ArgumentOutOfRangeException(nameof(pageRange));
                }

                for (var pageNo = startIndex; pageNo <= lastIndex; pageNo++)
                {
                    yield return pageNo - 1;
                }
            }
        }

        private static int ParseRangeElement(string element, int pagesCount)
        {
            if (element.Equals(End, StringComparison.InvariantCultureIgnoreCase))
            {
                return pagesCount;
            }

            return int.Parse(element);
        }
    }
}
