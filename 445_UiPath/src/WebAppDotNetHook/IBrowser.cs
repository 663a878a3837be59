/*
 * Defines a result code for finding a browser and the browser contract. The contract covers
 * identity, window handle and visual element, activity and focus, state queries that report
 * through out parameters plus a RequestResultCode, and access to the browser's frames.
 */
using System.Collections.Generic;
using WebAppDotNetHook.Browser;
using WebAppDotNetHook.Shared;

namespace UiPath.WebAppDotNetHook
{
    public enum FindBrowserResultCode
    {
        /// <summary>
        /// Invalid is 0, so an unset FindBrowserResultCode reads as Invalid rather than Success.
        /// </summary>
        Invalid,
        Success,
        Fail,
        AppNotCompatible,
        BrowserNotFound,
    }

    interface IBrowser
    {
        string Id { get; }
        nint BrowserWindow { get; }
        IVisual VisualElement { get; }

        bool IsActive();
        bool SetFocus();

        RequestResultCode IsLoading(out bool isLoading);
        RequestResultCode GetTitle(out string title);
        RequestResultCode GetURL(out string url);

        IFrame GetMainFrame();
        IFrame GetFrameByIdentifier(FrameIdentifier id);
        /// <summary>
        /// Callers may omit parentFrame, which then arrives as null.
        /// </summary>
        List<IFrame> GetFrames(IFrame parentFrame = null);
    }
}
