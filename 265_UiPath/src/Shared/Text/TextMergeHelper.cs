/*
 * Defines the contract for merging words: each word has text and a rectangle area. The options
 * supply a merged-word filter, a pairwise merge check and a flag for keeping intermediate results.
 */
using System;
using System.Drawing;

namespace UiPath.Shared.Text
{
    public interface IMergeOptions
    {
        bool KeepIntermediateResults
        {
            get;
        }
        Func<IWordInfo, bool> MergedWordFilter
        {
            get;
        }
        /// <summary>
        /// Takes two words and returns whether they may be merged.
        /// </summary>
        Func<IWordInfo, IWordInfo, bool> CanMerge
        {
            get;
        }
    }
    public interface IWordInfo
    {
        string Text
        {
            get;
        }
        Rectangle Area
        {
            get;
        }
    }
}
