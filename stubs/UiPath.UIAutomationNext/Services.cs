// Stand-in for the UI-automation library's service contracts (see the csproj): screen, input, file, image, data
// extraction, browser event and platform-access services as part 275 calls them. The host hands in their
// implementations; none of them runs a UI or a server here.
using System.Data;
using System.Drawing;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Models.ExtractData;

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>The signed-in user's access to the services of the platform.</summary>
    public interface IAccessProviderService
    {
        bool IsInitialized { get; }

        Task<string> GetAiFabricAccessTokenAsync(bool forceRefresh);

        Task<string> GetServicesBaseUrlAsync(bool forceRefresh);

        Task<string> GetTextToWorkflowUrl();

        /// <summary>The address of a service of the platform (the automation server's, say).</summary>
        Task<string> GetResourceUrlAsync(string resource);

        Task<string> GetTenantIdAsync();

        /// <summary>Where feedback is sent.</summary>
        Task<string> GetJiraFeedbackUrlAsync();

        /// <summary>Takes the tokens from the given provider (the host's) from now on.</summary>
        void Initialize(UiPath.UIAutomationNext.Extensions.IAccessProvider accessProvider);
    }

    /// <summary>The application windows of the desktop.</summary>
    public interface IApplicationWindowsService
    {
        /// <summary>Takes the top-most state off the windows that have it; disposing the result gives it back.</summary>
        Task<IDisposable> DisableTopMostAsync();
    }

    /// <summary>Extracts data (tables) from nodes.</summary>
    public interface IDataExtractionService
    {
        /// <summary>The extraction metadata of the columns' nodes, or null when none can be made.</summary>
        Task<string> GetMetadataAsync(IEnumerable<IDataSourceColumn> columns, bool includeTables);

        /// <summary>The node that holds the table that the metadata describes.</summary>
        IUiNodeX GetNativeTableContainer(string metadata);

        /// <summary>The metadata of the native table, or null when the metadata has no table.</summary>
        string GetNativeTableMetadata(string metadata);

        /// <summary>Fills the table with the page's data; false when nothing could be extracted.</summary>
        Task<bool> ExtractPageDataAsync(IUiNodeX container, DataTable dataTable, string tableMetadata, TimeoutToken timeoutToken);
    }

    /// <summary>A column of a data extraction: its nodes and attributes.</summary>
    public interface IDataSourceColumn
    {
        string Metadata { get; }

        IEnumerable<IUiNodeX> GetNodes();

        IEnumerable<ColumnAttribute> GetAttributes();
    }

    /// <summary>Parses the domain of a URL.</summary>
    public interface IDomainParserService
    {
        /// <summary>The domain under which a name can be registered (e.g. example.co.uk), or null.</summary>
        string GetRegistrableDomain(string url);

        /// <summary>The registrable domain of a web address, or the file of a local one.</summary>
        string GetRegistrableDomainOrLocalFile(string url);
    }

    /// <summary>The UI driver's calls on applications.</summary>
    public interface IDriverApplicationService
    {
        /// <summary>The application's icon, base64-encoded.</summary>
        Task<string> GetIconAsync(TargetAppModel targetApp, IUiNodeX node);

        /// <summary>The application of the node, as it is stored.</summary>
        Task<TargetAppModel> CreateApplicationAsync(IUiNodeX node, CancellationToken token);

        /// <summary>The running application that the stored one names, or null.</summary>
        Task<TargetAppMatch> FindApplicationAsync(TargetAppModel targetApp, CancellationToken token);
    }

    /// <summary>A running application found for a stored one.</summary>
    public class TargetAppMatch
    {
        public IUiNodeX NodeX { get; set; }
    }

    /// <summary>A native event of a watched node.</summary>
    public class NativeEventArgs : EventArgs
    {
        public NativeEventArgs(NNativeEventType eventType, object arguments)
        {
            EventType = eventType;
            Arguments = arguments;
        }

        public NNativeEventType EventType { get; }

        public object Arguments { get; }

        /// <summary>The event's arguments as the asked type, or null when they are of another type.</summary>
        public T GetTriggerArguments<T>() where T : class => Arguments as T;
    }

    /// <summary>Watches the events of a node until it is disposed.</summary>
    public interface IEventMonitor : IDisposable
    {
        event EventHandler<UiPath.UIAutomationNext.Triggers.MonitorNativeEventArgs> OnNativeEvent;
    }

    /// <summary>Makes event monitors.</summary>
    public interface IEventMonitorFactory
    {
        IEventMonitor Create(UiPath.UIAutomationNext.Triggers.ElementTriggerNativeEventData data);

        /// <summary>One monitor for the events of all the given selectors.</summary>
        IEventMonitor Create(IEnumerable<UiPath.UIAutomationNext.Triggers.SelectorTriggerNativeEventData> data);
    }

    /// <summary>The file system.</summary>
    public interface IFileSystemService
    {
        string GetFileNameSafe(string path);

        bool TryReadAllText(string path, out string text);

        /// <summary>
        /// A path in the temporary folder, the name made from the format ({0} filled in by the service); with
        /// deleteExisting, a file already there is deleted first.
        /// </summary>
        string GetTempFileName(string fileNameFormat, bool deleteExisting);

        bool FileExists(string path);

        bool DirectoryExists(string path);

        void CreateDirectory(string path);

        bool TryWriteAllText(string path, string text);

        bool TryWriteStream(string path, Stream stream);

        bool TryCopyFile(string sourcePath, string destinationPath);

        bool TryMoveFile(string sourcePath, string destinationPath);

        bool TryDeleteFile(string path);

        bool TryDeleteDirectory(string path, bool recursive);

        bool TryGetFiles(string path, string searchPattern, out string[] files);

        bool TryGetDirectories(string path, string searchPattern, out string[] directories);

        bool TryGetFileNameWithoutExtension(string path, out string fileName);

        /// <summary>Copies the files and folders under the source into the destination, overwriting files there.</summary>
        bool TryCopyAllFiles(string sourcePath, string destinationPath);

        /// <summary>Whether both folders hold the same files (by relative path and content).</summary>
        bool DirectoryEqualsByFiles(string firstPath, string secondPath);
    }

    /// <summary>Images: loading, cropping, encoding.</summary>
    public interface IImageService
    {
        Bitmap CropImage(Image image, Rectangle area);

        Image GetImage(string base64);

        bool TryLoadImage(string path, out string base64, out Size size);
    }

    /// <summary>Highlights a node on the screen.</summary>
    public interface IUiHighlightService
    {
        Task HighlightAsync(IUiNodeX node, CancellationToken token);

        Task HighlightAsync(IUiNodeX node, Color color, TimeSpan duration, CancellationToken token);

        /// <summary>Highlights the nodes until StopHighlight (scrolling them into view, unless told not to).</summary>
        Task StartHighlightAsync(IEnumerable<IUiNodeX> nodes, HighlightColorScheme colorScheme, bool preventScroll, CancellationToken token);

        void StopHighlight(IEnumerable<IUiNodeX> nodes);
    }

    /// <summary>Sends input to nodes.</summary>
    public interface IUiInputService
    {
        void Clear(IUiNodeX node, InputMethod inputMethod, NEmptyFieldMode emptyFieldMode, bool activate, TimeoutToken timeoutToken);
    }

    /// <summary>Settings of the system that the UI driver uses.</summary>
    public interface IUiSystemService
    {
        void UpdateSystemSetting(bool enableWebView2);
    }

    /// <summary>Compares screen images.</summary>
    public interface IVisionService
    {
        /// <summary>The points at which the two images differ (none when they don't).</summary>
        Point[] GetDifferentPixels(Bitmap before, Bitmap after);
    }
}

namespace UiPath.UIAutomationNext.Triggers
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>The native event of a node that a monitor waits for.</summary>
    public class ElementTriggerNativeEventData
    {
        public IUiNodeX Node { get; set; }

        public NNativeEventType EventType { get; set; }
    }

    /// <summary>The native event of the elements that a selector finds.</summary>
    public class SelectorTriggerNativeEventData
    {
        public string Selector { get; set; }

        public NNativeEventType EventType { get; set; }
    }

    /// <summary>A native event that a monitor raised, with its arguments of the event's kind.</summary>
    public class MonitorNativeEventArgs : NativeEventArgs
    {
        public MonitorNativeEventArgs(NNativeEventType eventType, object arguments)
            : base(eventType, arguments)
        {
        }

        /// <summary>The arguments as the given kind, or null where they are of another kind.</summary>
        public T GetTriggerArguments<T>() where T : class => Arguments as T;
    }

    /// <summary>The arguments of a tab dialog that opens.</summary>
    public class TabDialogOpeningArgs
    {
        public string Message { get; set; }
    }

    /// <summary>The arguments of a tab dialog that closes.</summary>
    public class TabDialogClosedArgs
    {
        public bool Accepted { get; set; }
    }
}

namespace UiPath.UIAutomationNext.Activities.Triggers
{
    /// <summary>The arguments of a native trigger event.</summary>
    public class NativeTriggerBaseArgs
    {
    }

    /// <summary>A window event: the window's handle.</summary>
    public class HwndArgs : NativeTriggerBaseArgs
    {
        public System.IntPtr Hwnd { get; set; }

        /// <summary>The window as an element.</summary>
        public TriggerElement TargetElement { get; set; }
    }

    /// <summary>The element that a native event came from.</summary>
    public class TriggerElement
    {
        private readonly UiPath.UIAutomationNext.Contracts.IUiNodeX _node;

        public TriggerElement(UiPath.UIAutomationNext.Contracts.IUiNodeX node)
        {
            _node = node;
        }

        public UiPath.UIAutomationNext.Contracts.IUiNodeX GetNodeX() => _node;
    }

    /// <summary>A browser tab became the active one.</summary>
    public class TabActivatedArgs : NativeTriggerBaseArgs
    {
    }
}
