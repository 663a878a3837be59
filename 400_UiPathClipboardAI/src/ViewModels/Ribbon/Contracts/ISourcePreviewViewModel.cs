/*
 * Disposable source preview popup that reports whether a preview exists and raises a request to
 * change the page range.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISourcePreviewViewModel : IPopupViewModel, IDisposable
    {
        event EventHandler ChangePageRangeRequested;

        bool HasPreview { get; }
    }
}
