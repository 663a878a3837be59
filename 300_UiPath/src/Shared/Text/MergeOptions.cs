/*
 * A settable implementation of IMergeOptions. Default is a shared instance with both flags false
 * and both delegates null.
 */
using System;

namespace UiPath.Shared.Text
{
    internal class MergeOptions : IMergeOptions
    {
        public bool KeepIntermediateResults { get; set; }
        public bool NoDelimiters { get; set; }
        public Func<IWordInfo, bool> MergedWordFilter { get; set; }
        public Func<IWordInfo, IWordInfo, bool> CanMerge { get; set; }
        public static readonly IMergeOptions Default = new MergeOptions();
    }
}
