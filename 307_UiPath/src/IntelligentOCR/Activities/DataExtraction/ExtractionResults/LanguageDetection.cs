/*
 * Picks the language whose sections add up to the most text length across all pages.
 */
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.ExtractionResults
{
    internal static class LanguageDetection
    {
        public static string GetMostCommonLanguage(Document dom)
        {
            // Returns null when the document has no sections. On a tie, the language seen first
            // wins, because OrderByDescending keeps the input order.
            return dom.Pages
                .SelectMany(p => p.Sections)
                .GroupBy(s => s.Language)
                .Select(g => new { Language = g.Key, TotalLength = g.Sum(s => s.Length) })
                .OrderByDescending(g => g.TotalLength)
                .FirstOrDefault()
                ?.Language;
        }
    }
}
