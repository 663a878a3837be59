/*
 * Runs three mergers in fixed order, numbers, then dates, then dictionary terms, each taking the
 * previous output, so later mergers see numbers that are already joined. The mergers are shared
 * static instances.
 */
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal static class WordBuilder
    {
        private static readonly DateMerger s_dateMerger = new DateMerger();
        private static readonly NumberMerger s_numberMerger = new NumberMerger();
        private static readonly DictionaryMerger s_dictionaryMerger = new DictionaryMerger();

        public static ImmutableArray<LineWord> MergeComposedWords(ImmutableArray<LineWord> words, ProcessingSource processingSource)
        {
            return words.Apply(s_numberMerger, processingSource)
                .Apply(s_dateMerger, processingSource)
                .Apply(s_dictionaryMerger, processingSource);
        }

        /// <summary>
        /// An extension form so the merges read as a chain.
        /// </summary>
        private static ImmutableArray<LineWord> Apply(this ImmutableArray<LineWord> words, WordMerger merger, ProcessingSource processingSource) =>
            merger.Merge(words, processingSource);
    }
}
