// Stand-in for the UI-automation library's driver contracts (see the csproj): the calls that part 275 makes on
// UI nodes, browsers and the activity actions. No UI driver runs here: the host hands in the implementations.
using System.Drawing;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>A UI element that the driver found: a window, a browser tab or an element inside them.</summary>
    public interface IUiNodeX
    {
        /// <summary>The node as the driver's own node (itself where it is one already).</summary>
        IUiNodeX AsDriver();

        /// <summary>The node written as a string that the driver can read back.</summary>
        string SerializeNode();
    }

    /// <summary>A selector and whether all its matches are wanted.</summary>
    public interface ISelectorData
    {
        string Selector { get; }

        bool FindAll { get; }
    }

    /// <summary>The UI driver's calls on nodes.</summary>
    public interface IDriverService
    {
        bool AreEqual(IUiNodeX first, IUiNodeX second);

        Task BringIntoViewAsync(IUiNodeX node, HighlightColor color, CancellationToken token);

        IUiNodeX Clone(IUiNodeX node);

        Task<T> FindAsync<T>(string selector) where T : class, IUiNodeX;

        IUiNodeX FindFirstDescendant(IUiNodeX node, string selector, int timeoutMilliseconds = 0);

        Task<IEnumerable<IUiNodeX>> FromScreenPointsAsync(IEnumerable<FromScreenPointData> points, IntPtr[] windowHandles, CancellationToken token);

        AcrobatDocumentFileInfo GetAcrobatDocumentFileInfo(IUiNodeX node, bool includePageIndex);

        NodeVisibility GetAppVisibility(IUiNodeX node);

        T GetAttribute<T>(IUiNodeX node, UiNodeAttribute attribute);

        Task<Dictionary<IUiNodeX, T>> GetAttributeAsync<T>(IEnumerable<IUiNodeX> nodes, UiNodeAttribute attribute);

        Task<object> GetAttributeAsync(IUiNodeX node, string attributeName, bool throwOnError, TimeoutToken timeoutToken);

        NBrowserType GetBrowserType(IUiNodeX node);

        /// <summary>The browser (tab) node that shows the node, or null.</summary>
        IUiNodeX GetBrowserNode(IUiNodeX node);

        /// <summary>The node that a serialized node names.</summary>
        IUiNodeX DeserializeNode(string nodeData);

        /// <summary>The driver extension that the node's application needs.</summary>
        ExtensionType GetExtensionType(IUiNodeX node);

        Task<Dictionary<IUiNodeX, Rectangle>> GetBulkPositionAsync(IEnumerable<IUiNodeX> nodes, bool includeShadowDom);

        Task<IEnumerable<IUiNodeX>> GetChildrenAsync(IUiNodeX node, string selector, int timeoutMilliseconds = 0, CancellationToken cancellationToken = default);

        Rectangle? GetClippingRegion(IUiNodeX node);

        IUiNodeX GetFocusedNode();

        /// <summary>The window of the given handle, as a node.</summary>
        IUiNodeX GetFromWindowHandle(int windowHandle);

        IUiNodeX GetFrameParent(IUiNodeX node);

        double GetMonitorDpi(IUiNodeX node);

        Task<SelectItemInfo> GetNativeSelectItemInfoAsync(IUiNodeX node);

        IUiNodeX GetNewNode();

        string[] GetOpenFiles(IUiNodeX node);

        IUiNodeX GetParent(IUiNodeX node);

        /// <summary>Where the node is on the screen, or null when it can't be told.</summary>
        Rectangle? GetPosition(IUiNodeX node);

        /// <summary>Where the node is on the screen, empty when it can't be told.</summary>
        Rectangle GetPosition(IUiNodeX node, bool captureOutOfScreen, bool ignoreClippingRegion = false);

        Rectangle? GetPositionWithRetry(IUiNodeX node);

        Size? GetSize(IUiNodeX node);

        string GetSubsystem(IUiNodeX node);

        IUiNodeX GetTopParent(IUiNodeX node);

        T GetValue<T>(IUiNodeX node, UiNodeAttribute attribute);

        NodeVisibility GetVisibility(IUiNodeX node);

        bool IsBrowser(IUiNodeX node);

        bool IsValid(IUiNodeX node);

        bool IsVisible(IUiNodeX node);

        void SetClippingRegion(IUiNodeX node, Rectangle? clippingRegion);

        bool SetFocus(IUiNodeX node);

        Task ToForegroundSafe(IUiNodeX node, int timeoutMilliseconds, CancellationToken token);

        IUiNodeX TryGetTopLevelWindow(IUiNodeX node);

        bool TryScrollIntoView(IUiNodeX node);

        Task WaitForStablePositionAsync(IUiNodeX node, CancellationToken token);
    }

    /// <summary>The UI driver's calls on nodes, awaited.</summary>
    public interface IDriverAsyncService
    {
        Task<IUiNodeX> FindFirstDescendantAsync(IUiNodeX node, string selector, bool includeFrames = false);

        Task<T> GetAttributeAsync<T>(IUiNodeX node, UiNodeAttribute attribute);

        Task<object> GetAttributeAsync(IUiNodeX node, string attributeName, bool throwOnError, TimeoutToken timeoutToken);

        /// <summary>The node's value of the attribute (a window's handle, say), as T.</summary>
        Task<T> GetValueAsync<T>(IUiNodeX node, UiNodeAttribute attribute);

        Task<string> GetBrowserInnerTextAsync(IUiNodeX node, CancellationToken token);

        Task<NBrowserType> GetBrowserTypeAsync(IUiNodeX node);

        Rectangle? GetClippingRegion(IUiNodeX node);

        Task<IUiNodeX> GetFrameParentAsync(IUiNodeX node);

        Task<Rectangle?> GetPositionAsync(IUiNodeX node, bool captureOutOfScreen, bool ignoreClippingRegion);

        /// <summary>Where each node is on the screen (nodes whose place can't be told are left out).</summary>
        Task<Dictionary<IUiNodeX, Rectangle>> GetPositionAsync(IEnumerable<IUiNodeX> nodes, CancellationToken token);

        Task<string> GetSelectorSafeAsync(IUiNodeX node);

        Task<IUiNodeX> GetTopParentAsync(IUiNodeX node);

        Task<bool> IsBrowserAsync(IUiNodeX node);

        Task<bool> IsValidAsync(IUiNodeX node);

        /// <summary>
        /// Runs a script in the page of the node, with the input (JSON, or null) as the script's variable
        /// <c>input</c>; gives what the script returned, as JSON.
        /// </summary>
        Task<string> InjectAndRunJsAsync(IUiNodeX node, string script, string input, UiInjectJsExecutionWorld executionWorld);

        Task<Dictionary<ISelectorData, UiNodeMatchesResponse>> MultiFindAsync(
            IUiNodeX node,
            IEnumerable<ISelectorData> selectors,
            NWaitForReady waitForReady = NWaitForReady.None,
            NElementVisibility visibility = NElementVisibility.None,
            int maxTimeoutMs = 0,
            CancellationToken cancellationToken = default);

        Task<Dictionary<ISelectorData, UiNodeMatchesResponse>> MultiFindAsync(
            IUiNodeX node,
            IEnumerable<ISelectorData> selectors,
            NWaitForReady waitForReady,
            NElementVisibility visibility,
            CancellationToken token);
    }

    /// <summary>The UI driver's calls on browsers.</summary>
    public interface IDriverBrowserService
    {
        bool AttachDebugger(IUiNodeX node);

        Task<IUiNodeX> OpenBrowserAsync(OpenBrowserRequest request, CancellationToken token);

        /// <summary>Loads the address in the tab; the tab, or null where it could not.</summary>
        Task<IUiNodeX> GoToUrlSameTabAsync(IUiNodeX tab, string url, TimeoutToken timeoutToken);

        Task CloseTabAsync(IUiNodeX tab, CancellationToken token);

        /// <summary>Whether a dialog of the browser (an alert, say) keeps the tab from taking input.</summary>
        bool IsBrowserBlockedByDialog(IUiNodeX tab);

        void DetachDebugger(IUiNodeX node);

        bool HasAnyWebRequestsInFlight(IUiNodeX node);

        bool IsDebuggerSupported(IUiNodeX node);

        bool StartWebRequestMonitoring(IUiNodeX node);

        void StopWebRequestMonitoring(IUiNodeX node);
    }

    /// <summary>Opens a browser at an address.</summary>
    public class OpenBrowserRequest
    {
        public NBrowserType BrowserType { get; set; }

        public string Url { get; set; }
    }

    /// <summary>The browser that the system opens addresses in.</summary>
    public static class DefaultSystemBrowser
    {
        /// <summary>The system's browser, as the driver knows it: the native one.</summary>
        public static NBrowserType BrowserType => NBrowserType.NativeBrowser;
    }

    /// <summary>The document that Acrobat shows in a window.</summary>
    public class AcrobatDocumentFileInfo
    {
        public string FilePath { get; set; }

        public int? PageStartIndex { get; set; }

        public override string ToString() => $"{FilePath} (first page {PageStartIndex})";
    }

    /// <summary>What a select-item element tells about its items.</summary>
    public interface ISelectItemInfo
    {
        bool IsSelectionPossible { get; }

        IReadOnlyList<string> Items { get; }
    }

    /// <summary>The items of a select-item element; without items (null) no selection is possible.</summary>
    public class SelectItemInfo : ISelectItemInfo
    {
        public SelectItemInfo(IEnumerable<string> items)
        {
            Items = items?.ToList() ?? new List<string>();
            IsSelectionPossible = items != null && Items.Count > 0;
        }

        public bool IsSelectionPossible { get; }

        public IReadOnlyList<string> Items { get; }
    }

    /// <summary>A screen point at which a node is looked for, and what the node is for.</summary>
    public class FromScreenPointData
    {
        public FromScreenPointData(Point point, SelectionElementPurpose purpose)
        {
            Point = point;
            Purpose = purpose;
        }

        public Point Point { get; }

        public SelectionElementPurpose Purpose { get; }
    }
}

namespace UiPath.UIAutomationNext.Models
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>A selector and whether all its matches are wanted.</summary>
    public class PartialSelectorData : ISelectorData
    {
        public string Selector { get; set; }

        public bool FindAll { get; set; }

        /// <summary>How visible the matches must be; null leaves it to the search.</summary>
        public NElementVisibility? Visibility { get; set; }
    }

    /// <summary>A selector, as the activities store it.</summary>
    public class SelectorData : PartialSelectorData
    {
    }

    /// <summary>One node that a selector matched.</summary>
    public class UiNodeMatch
    {
        public IUiNodeX NodeX { get; set; }
    }

    /// <summary>The nodes that a selector matched.</summary>
    public class UiNodeMatchesResponse
    {
        public UiNodeMatch[] Matches { get; set; } = Array.Empty<UiNodeMatch>();
    }

    /// <summary>A target application: its browser and address.</summary>
    public class TargetAppModel
    {
        public NBrowserType BrowserType { get; set; }

        public string Url { get; set; }

        public string Application { get; set; }
    }
}

namespace UiPath.UIAutomationNext.Contracts.ActivityActions
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>Runs the UI activities' actions (click, type, hover, ...) on a target.</summary>
    public interface IActivityActionService
    {
        Task ClickAsync(IClickData data, CancellationToken token);

        Task ExecuteAsync(IHighlightData data, CancellationToken token);

        Task HoverAsync(IHoverData data, CancellationToken token);

        Task SelectItemAsync(ISelectItemData data, CancellationToken token);

        Task<ITakeScreenshotResult> TakeScreenshotAsync(ITakeScreenshotData data, CancellationToken token);

        Task TypeIntoAsync(ITypeIntoData data, CancellationToken token);
    }

    /// <summary>What every action needs: its target and how long it may take.</summary>
    public interface IActionData
    {
        IUiNodeX NodeX { get; }

        int Timeout { get; }
    }

    /// <summary>What an input action needs.</summary>
    public interface IInputActionData : IActionData
    {
        InputMethod InputMethod { get; }

        CursorMotionType CursorMotionType { get; }

        bool AlterIfDisabled { get; }

        NPosition OffsetPosition { get; }

        float OffsetX { get; }

        float OffsetY { get; }
    }

    /// <summary>What a click needs.</summary>
    public interface IClickData : IInputActionData
    {
        NMouseButton MouseButton { get; }

        NClickType ClickType { get; }

        int ScrollTimeoutMs { get; }
    }

    /// <summary>What a highlight needs.</summary>
    public interface IHighlightData : IActionData
    {
        int Duration { get; }

        Color Color { get; }
    }

    /// <summary>What a hover needs.</summary>
    public interface IHoverData : IInputActionData
    {
        int Duration { get; }
    }

    /// <summary>What a select-item needs.</summary>
    public interface ISelectItemData : IActionData
    {
        string Item { get; }

        bool AlterIfDisabled { get; }
    }

    /// <summary>What a screenshot needs.</summary>
    public interface ITakeScreenshotData : IActionData
    {
        int DelayBefore { get; }

        NFileNameMode Mode { get; }

        bool ScrollElementInView { get; }

        TakeScreenshotMode ScreenshotMode { get; }

        bool BringAppIntoView { get; }
    }

    /// <summary>A screenshot taken; disposing it frees its image.</summary>
    public interface ITakeScreenshotResult : IDisposable
    {
        Image Image { get; }

        Rectangle ScreenshotArea { get; }
    }

    /// <summary>What a type-into needs.</summary>
    public interface ITypeIntoData : IInputActionData
    {
        string Text { get; }

        NClickMode ClickBeforeMode { get; }

        NEmptyFieldMode EmptyFieldMode { get; }

        bool ActivateBefore { get; }

        int DelayBetweenKeys { get; }
    }
}

namespace UiPath.UIAutomationNext.Models.ActivityActions
{
    using UiPath.UIAutomationNext.Contracts;
    using UiPath.UIAutomationNext.Contracts.ActivityActions;

    /// <summary>What every action needs.</summary>
    public abstract class ActionData : IActionData
    {
        public IUiNodeX NodeX { get; set; }

        public int Timeout { get; set; }
    }

    /// <summary>What an input action needs.</summary>
    public abstract class InputActionData : ActionData, IInputActionData
    {
        public InputMethod InputMethod { get; set; }

        public CursorMotionType CursorMotionType { get; set; }

        public bool AlterIfDisabled { get; set; }

        public NPosition OffsetPosition { get; set; }

        public float OffsetX { get; set; }

        public float OffsetY { get; set; }
    }

    public class ClickData : InputActionData, IClickData
    {
        public NMouseButton MouseButton { get; set; }

        public NClickType ClickType { get; set; }

        public int ScrollTimeoutMs { get; set; }
    }

    public class HighlightData : ActionData, IHighlightData
    {
        public int Duration { get; set; }

        public Color Color { get; set; }
    }

    public class HoverData : InputActionData, IHoverData
    {
        public int Duration { get; set; }
    }

    public class SelectItemData : ActionData, ISelectItemData
    {
        public string Item { get; set; }

        public bool AlterIfDisabled { get; set; }
    }

    public class TakeScreenshotData : ActionData, ITakeScreenshotData
    {
        public int DelayBefore { get; set; }

        public NFileNameMode Mode { get; set; }

        public bool ScrollElementInView { get; set; }

        public TakeScreenshotMode ScreenshotMode { get; set; }

        public bool BringAppIntoView { get; set; }
    }

    public class TypeIntoData : InputActionData, ITypeIntoData
    {
        public string Text { get; set; }

        public NClickMode ClickBeforeMode { get; set; }

        public NEmptyFieldMode EmptyFieldMode { get; set; }

        public bool ActivateBefore { get; set; }

        public int DelayBetweenKeys { get; set; }
    }
}

namespace UiPath.UIAutomationNext.Exceptions
{
    /// <summary>A failure of the UI driver; the COM error code tells which.</summary>
    /// <summary>An error after which the operation may be tried again.</summary>
    public interface ICanRetryException
    {
        bool CanRetry { get; }
    }

    public class UiAutomationException : Exception
    {
        public UiAutomationException()
        {
        }

        public UiAutomationException(string message, uint comExceptionErrorCode = 0)
            : base(message)
        {
            ComExceptionErrorCode = comExceptionErrorCode;
        }

        public uint ComExceptionErrorCode { get; }
    }

    /// <summary>A node that is no longer valid or can't be reached.</summary>
    public class InvalidNodeException : UiAutomationException
    {
        public InvalidNodeException()
            : base("The UI element is no longer valid.")
        {
        }
    }

    /// <summary>A node whose position can't be read.</summary>
    public class UiNodeCannotGetRectangleException : UiAutomationException
    {
        public UiNodeCannotGetRectangleException(string message)
            : base(message)
        {
        }
    }
}
