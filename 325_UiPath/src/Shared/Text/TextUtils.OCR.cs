/*
 * Defines a recognized word as its text plus a bounding rectangle, along with options for deciding
 * which word pairs merge and filtering merged words.
 */
using System;
using System.Drawing;

namespace UiPath.Shared.Text
{
    public interface IMergeOptions
    {
        bool KeepIntermediateResults { get; }
        Func<IWordInfo, bool> MergedWordFilter { get; }
        Func<IWordInfo, IWordInfo, bool> CanMerge { get; }
    }
    public interface IWordInfo
    {
        string Text { get; }
        Rectangle Area { get; }
    }
}
