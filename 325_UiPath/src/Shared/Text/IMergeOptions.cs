/*
 * Options read by TextMerger.MergeWords: whether partial merges are kept, a filter on output
 * words, and a veto on each merge.
 */
using System;

namespace UiPath.Shared.Text
{
    public interface IMergeOptions
    {
        bool KeepIntermediateResults { get; }
        Func<IWordInfo, bool> MergedWordFilter { get; }
        Func<IWordInfo, IWordInfo, bool> CanMerge { get; }
    }
}
