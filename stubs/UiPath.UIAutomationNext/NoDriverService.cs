// Stand-in for the UI-automation library's driver (see the csproj): the node, browser, application, activity-action,
// highlight, input, system, data-extraction, event-monitor and window services, and the computer-vision server that
// the driver calls. No UI driver or server runs here: each call throws the library's exception, which the program
// handles as it handles a driver that fails.
using System.Data;
using System.Drawing;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Exceptions;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.CV;

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>The driver's services, of which none runs here.</summary>
    public class NoDriverService : IDriverService, IDriverAsyncService, IDriverBrowserService, IDriverApplicationService, IActivityActionService,
        IUiHighlightService, IUiInputService, IUiSystemService, IDataExtractionService, IEventMonitorFactory, IApplicationWindowsService, ICvClientService
    {
        public bool AreEqual(IUiNodeX first, IUiNodeX second) => throw NoDriver();
        public Task BringIntoViewAsync(IUiNodeX node, HighlightColor color, CancellationToken token) => throw NoDriver();
        public IUiNodeX Clone(IUiNodeX node) => throw NoDriver();
        public Task<T> FindAsync<T>(string selector) where T : class, IUiNodeX => throw NoDriver();
        public IUiNodeX FindFirstDescendant(IUiNodeX node, string selector, int timeoutMilliseconds = 0) => throw NoDriver();
        public Task<IEnumerable<IUiNodeX>> FromScreenPointsAsync(IEnumerable<FromScreenPointData> points, IntPtr[] windowHandles, CancellationToken token) => throw NoDriver();
        public AcrobatDocumentFileInfo GetAcrobatDocumentFileInfo(IUiNodeX node, bool includePageIndex) => throw NoDriver();
        public NodeVisibility GetAppVisibility(IUiNodeX node) => throw NoDriver();
        public T GetAttribute<T>(IUiNodeX node, UiNodeAttribute attribute) => throw NoDriver();
        public Task<Dictionary<IUiNodeX, T>> GetAttributeAsync<T>(IEnumerable<IUiNodeX> nodes, UiNodeAttribute attribute) => throw NoDriver();
        public Task<object> GetAttributeAsync(IUiNodeX node, string attributeName, bool throwOnError, TimeoutToken timeoutToken) => throw NoDriver();
        public NBrowserType GetBrowserType(IUiNodeX node) => throw NoDriver();
        public IUiNodeX GetBrowserNode(IUiNodeX node) => throw NoDriver();
        public IUiNodeX DeserializeNode(string nodeData) => throw NoDriver();
        public ExtensionType GetExtensionType(IUiNodeX node) => throw NoDriver();
        public Task<Dictionary<IUiNodeX, Rectangle>> GetBulkPositionAsync(IEnumerable<IUiNodeX> nodes, bool includeShadowDom) => throw NoDriver();
        public Task<IEnumerable<IUiNodeX>> GetChildrenAsync(IUiNodeX node, string selector, int timeoutMilliseconds = 0, CancellationToken cancellationToken = default) => throw NoDriver();
        public Rectangle? GetClippingRegion(IUiNodeX node) => throw NoDriver();
        public IUiNodeX GetFocusedNode() => throw NoDriver();
        public IUiNodeX GetFromWindowHandle(int windowHandle) => throw NoDriver();
        public IUiNodeX GetFrameParent(IUiNodeX node) => throw NoDriver();
        public double GetMonitorDpi(IUiNodeX node) => throw NoDriver();
        public Task<SelectItemInfo> GetNativeSelectItemInfoAsync(IUiNodeX node) => throw NoDriver();
        public IUiNodeX GetNewNode() => throw NoDriver();
        public string[] GetOpenFiles(IUiNodeX node) => throw NoDriver();
        public IUiNodeX GetParent(IUiNodeX node) => throw NoDriver();
        public Rectangle? GetPosition(IUiNodeX node) => throw NoDriver();
        public Rectangle GetPosition(IUiNodeX node, bool captureOutOfScreen, bool ignoreClippingRegion = false) => throw NoDriver();
        public Rectangle? GetPositionWithRetry(IUiNodeX node) => throw NoDriver();
        public Size? GetSize(IUiNodeX node) => throw NoDriver();
        public string GetSubsystem(IUiNodeX node) => throw NoDriver();
        public IUiNodeX GetTopParent(IUiNodeX node) => throw NoDriver();
        public T GetValue<T>(IUiNodeX node, UiNodeAttribute attribute) => throw NoDriver();
        public NodeVisibility GetVisibility(IUiNodeX node) => throw NoDriver();
        public bool IsBrowser(IUiNodeX node) => throw NoDriver();
        public bool IsValid(IUiNodeX node) => throw NoDriver();
        public bool IsVisible(IUiNodeX node) => throw NoDriver();
        public void SetClippingRegion(IUiNodeX node, Rectangle? clippingRegion) => throw NoDriver();
        public bool SetFocus(IUiNodeX node) => throw NoDriver();
        public Task ToForegroundSafe(IUiNodeX node, int timeoutMilliseconds, CancellationToken token) => throw NoDriver();
        public IUiNodeX TryGetTopLevelWindow(IUiNodeX node) => throw NoDriver();
        public bool TryScrollIntoView(IUiNodeX node) => throw NoDriver();
        public Task WaitForStablePositionAsync(IUiNodeX node, CancellationToken token) => throw NoDriver();
        public Task<IUiNodeX> FindFirstDescendantAsync(IUiNodeX node, string selector, bool includeFrames = false) => throw NoDriver();
        public Task<T> GetAttributeAsync<T>(IUiNodeX node, UiNodeAttribute attribute) => throw NoDriver();
        public Task<T> GetValueAsync<T>(IUiNodeX node, UiNodeAttribute attribute) => throw NoDriver();
        public Task<string> GetBrowserInnerTextAsync(IUiNodeX node, CancellationToken token) => throw NoDriver();
        public Task<NBrowserType> GetBrowserTypeAsync(IUiNodeX node) => throw NoDriver();
        public Task<IUiNodeX> GetFrameParentAsync(IUiNodeX node) => throw NoDriver();
        public Task<Rectangle?> GetPositionAsync(IUiNodeX node, bool captureOutOfScreen, bool ignoreClippingRegion) => throw NoDriver();
        public Task<Dictionary<IUiNodeX, Rectangle>> GetPositionAsync(IEnumerable<IUiNodeX> nodes, CancellationToken token) => throw NoDriver();
        public Task<string> GetSelectorSafeAsync(IUiNodeX node) => throw NoDriver();
        public Task<IUiNodeX> GetTopParentAsync(IUiNodeX node) => throw NoDriver();
        public Task<bool> IsBrowserAsync(IUiNodeX node) => throw NoDriver();
        public Task<bool> IsValidAsync(IUiNodeX node) => throw NoDriver();
        public Task<string> InjectAndRunJsAsync(IUiNodeX node, string script, string input, UiInjectJsExecutionWorld executionWorld) => throw NoDriver();
        public Task<Dictionary<ISelectorData, UiNodeMatchesResponse>> MultiFindAsync(IUiNodeX node, IEnumerable<ISelectorData> selectors, NWaitForReady waitForReady = NWaitForReady.None, NElementVisibility visibility = NElementVisibility.None, int maxTimeoutMs = 0, CancellationToken cancellationToken = default) => throw NoDriver();
        public Task<Dictionary<ISelectorData, UiNodeMatchesResponse>> MultiFindAsync(IUiNodeX node, IEnumerable<ISelectorData> selectors, NWaitForReady waitForReady, NElementVisibility visibility, CancellationToken token) => throw NoDriver();
        public bool AttachDebugger(IUiNodeX node) => throw NoDriver();
        public Task<IUiNodeX> OpenBrowserAsync(OpenBrowserRequest request, CancellationToken token) => throw NoDriver();
        public Task<IUiNodeX> GoToUrlSameTabAsync(IUiNodeX tab, string url, TimeoutToken timeoutToken) => throw NoDriver();
        public Task CloseTabAsync(IUiNodeX tab, CancellationToken token) => throw NoDriver();
        public bool IsBrowserBlockedByDialog(IUiNodeX tab) => throw NoDriver();
        public void DetachDebugger(IUiNodeX node) => throw NoDriver();
        public bool HasAnyWebRequestsInFlight(IUiNodeX node) => throw NoDriver();
        public bool IsDebuggerSupported(IUiNodeX node) => throw NoDriver();
        public bool StartWebRequestMonitoring(IUiNodeX node) => throw NoDriver();
        public void StopWebRequestMonitoring(IUiNodeX node) => throw NoDriver();
        public Task<string> GetIconAsync(TargetAppModel targetApp, IUiNodeX node) => throw NoDriver();
        public Task<TargetAppModel> CreateApplicationAsync(IUiNodeX node, CancellationToken token) => throw NoDriver();
        public Task<TargetAppMatch> FindApplicationAsync(TargetAppModel targetApp, CancellationToken token) => throw NoDriver();
        public Task ClickAsync(IClickData data, CancellationToken token) => throw NoDriver();
        public Task ExecuteAsync(IHighlightData data, CancellationToken token) => throw NoDriver();
        public Task HoverAsync(IHoverData data, CancellationToken token) => throw NoDriver();
        public Task SelectItemAsync(ISelectItemData data, CancellationToken token) => throw NoDriver();
        public Task<ITakeScreenshotResult> TakeScreenshotAsync(ITakeScreenshotData data, CancellationToken token) => throw NoDriver();
        public Task TypeIntoAsync(ITypeIntoData data, CancellationToken token) => throw NoDriver();
        public Task HighlightAsync(IUiNodeX node, CancellationToken token) => throw NoDriver();
        public Task HighlightAsync(IUiNodeX node, Color color, TimeSpan duration, CancellationToken token) => throw NoDriver();
        public Task StartHighlightAsync(IEnumerable<IUiNodeX> nodes, HighlightColorScheme colorScheme, bool preventScroll, CancellationToken token) => throw NoDriver();
        public void StopHighlight(IEnumerable<IUiNodeX> nodes) => throw NoDriver();
        public void Clear(IUiNodeX node, InputMethod inputMethod, NEmptyFieldMode emptyFieldMode, bool activate, TimeoutToken timeoutToken) => throw NoDriver();
        public void UpdateSystemSetting(bool enableWebView2) => throw NoDriver();
        public Task<string> GetMetadataAsync(IEnumerable<IDataSourceColumn> columns, bool includeTables) => throw NoDriver();
        public IUiNodeX GetNativeTableContainer(string metadata) => throw NoDriver();
        public string GetNativeTableMetadata(string metadata) => throw NoDriver();
        public Task<bool> ExtractPageDataAsync(IUiNodeX container, DataTable dataTable, string tableMetadata, TimeoutToken timeoutToken) => throw NoDriver();
        public IEventMonitor Create(UiPath.UIAutomationNext.Triggers.ElementTriggerNativeEventData data) => throw NoDriver();
        public IEventMonitor Create(IEnumerable<UiPath.UIAutomationNext.Triggers.SelectorTriggerNativeEventData> data) => throw NoDriver();
        public Task<IDisposable> DisableTopMostAsync() => throw NoDriver();
        public Task<ICvAnalysisResponse> DetectControlsAsync(ICvAnalysisRequest request, CancellationToken token) => throw NoDriver();

        private static UiAutomationException NoDriver() => new UiAutomationException("No UI-automation driver, nor its computer-vision server, runs here.");
    }
}
