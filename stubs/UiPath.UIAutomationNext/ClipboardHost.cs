// Stand-in for the UI-automation library's host services (see the csproj) that part 400 is handed or builds itself:
// the registry entries, application filters and names, the file system, the environment, the features a host offers,
// the startup data and settings of the process, and the system buckets of the automation server. The file system,
// environment, startup data and settings do the real work; the server's buckets are written over HTTP with the access provider's token; no
// registry is reached here (the host hands in its service).
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>The program's entries in the Windows registry.</summary>
    public interface IWindowsRegistryService
    {
        void RegisterApplicationForWindowsStartup(string applicationName, string path);

        void UnregisterApplicationFromWindowsStartup(string applicationName);

        bool IsApplicationRegisteredForWindowsStartup(string applicationName, string path);

        bool RegisterProtocolHandler(string applicationName, string path, string protocol);

        (string Organization, string Tenant) GetClipboardAIOrgTenant();
    }

    /// <summary>Which applications a selection leaves out.</summary>
    public interface IApplicationFilterService
    {
        /// <summary>Whether the process is this program's own.</summary>
        bool IsCurrentProcess(string processName);

        /// <summary>Whether the node's application is one that selections ignore.</summary>
        bool IsSelectionIgnoredApplication(IUiNodeX node, string processName);
    }

    /// <summary>The name of the hosting program.</summary>
    public interface IApplicationNameProvider
    {
        string Name { get; }
    }

    /// <summary>Checks an address before it is used; throws where it is not allowed.</summary>
    public interface IUrlFilterService
    {
        Task EnsureValid(string url);
    }

    /// <summary>The document understanding project that requests go to.</summary>
    public interface IDocumentUnderstandingProjectService
    {
        string ProjectId { get; }

        void SetProject(string projectId);
    }

    /// <summary>The studio that hosts the designer, where there is one.</summary>
    public interface IStudioService
    {
        bool IsStudioAvailable { get; }
    }

    /// <summary>The web view of the host.</summary>
    public interface IWebViewService
    {
        bool IsWebViewAvailable { get; }
    }

    /// <summary>The user's settings of the host.</summary>
    public interface IUserSettingsService
    {
        bool IsDebugModeEnabled { get; }
    }

    /// <summary>The process environment: its variables and folders.</summary>
    public interface IEnvironmentService
    {
        string GetEnvironmentVariable(string name);

        string GetFolderPath(Environment.SpecialFolder folder);
    }

    /// <summary>The host's projects (their object libraries), kept under a folder.</summary>
    public interface IProjectService
    {
        string FolderPath { get; }

        void Initialize(string folderPath);
    }

    /// <summary>Takes the synchronization context of the thread that initializes it (the UI's), for later work.</summary>
    public interface ISynchronizationContextService
    {
        SynchronizationContext Context { get; }

        void Initialize();
    }

    /// <summary>The features that the host offers.</summary>
    public interface IFeaturesService
    {
        bool IsComputerVisionAvailable { get; }

        bool IsNativeTextAvailable { get; }

        bool IsImageAvailable { get; }

        bool IsUiExplorerAvailable { get; }

        bool IsVariableSupportEnabled { get; }

        bool EnableSelectionHelperWebView { get; }

        bool EnableSelectionHelperBanner { get; }
    }
}

namespace UiPath.UIAutomationNext.Models
{
    /// <summary>What the process was started as: its name, its executable and its version.</summary>
    public class ApplicationStartupData
    {
        public string ApplicationName { get; set; }

        public string Path { get; set; }

        public string Version { get; set; }

        public static ApplicationStartupData FromCurrentProcess()
        {
            var assembly = Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
            var path = assembly.Location;
            return new ApplicationStartupData
            {
                ApplicationName = assembly.GetName().Name,
                Path = path,
                Version = string.IsNullOrEmpty(path) ? assembly.GetName().Version?.ToString() : FileVersionInfo.GetVersionInfo(path).ProductVersion,
            };
        }
    }
}

namespace UiPath.UIAutomationNext.Services
{
    /// <summary>The process environment.</summary>
    public class EnvironmentService : IEnvironmentService
    {
        public string GetEnvironmentVariable(string name) => Environment.GetEnvironmentVariable(name);

        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);
    }

    /// <summary>The file system; a Try call answers false where the operation failed.</summary>
    public class FileSystemService : IFileSystemService
    {
        public string GetFileNameSafe(string path)
        {
            try
            {
                return System.IO.Path.GetFileName(path);
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        public bool TryReadAllText(string path, out string text) => Try(() => File.ReadAllText(path), out text);

        public string GetTempFileName(string fileNameFormat, bool deleteExisting)
        {
            var path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), string.Format(fileNameFormat, Guid.NewGuid().ToString("N")));
            if (deleteExisting && File.Exists(path))
            {
                File.Delete(path);
            }

            return path;
        }

        public bool FileExists(string path) => File.Exists(path);

        public bool DirectoryExists(string path) => Directory.Exists(path);

        public void CreateDirectory(string path) => Directory.CreateDirectory(path);

        public bool TryWriteAllText(string path, string text) => Try(() => File.WriteAllText(path, text));

        public bool TryWriteStream(string path, Stream stream) => Try(() =>
        {
            using var file = File.Create(path);
            stream.CopyTo(file);
        });

        public bool TryCopyFile(string sourcePath, string destinationPath) => Try(() => File.Copy(sourcePath, destinationPath, true));

        public bool TryMoveFile(string sourcePath, string destinationPath) => Try(() =>
        {
            if (File.Exists(destinationPath))
            {
                File.Delete(destinationPath);
            }

            File.Move(sourcePath, destinationPath);
        });

        public bool TryDeleteFile(string path) => Try(() => File.Delete(path));

        public bool TryDeleteDirectory(string path, bool recursive) => Try(() => Directory.Delete(path, recursive));

        public bool TryGetFiles(string path, string searchPattern, out string[] files) => Try(() => Directory.GetFiles(path, searchPattern), out files);

        public bool TryGetDirectories(string path, string searchPattern, out string[] directories) => Try(() => Directory.GetDirectories(path, searchPattern), out directories);

        public bool TryGetFileNameWithoutExtension(string path, out string fileName) => Try(() => System.IO.Path.GetFileNameWithoutExtension(path), out fileName);

        public bool TryCopyAllFiles(string sourcePath, string destinationPath) => Try(() =>
        {
            foreach (var file in Directory.GetFiles(sourcePath, "*", SearchOption.AllDirectories))
            {
                var target = System.IO.Path.Combine(destinationPath, file.Substring(sourcePath.Length).TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar));
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        });

        public bool DirectoryEqualsByFiles(string firstPath, string secondPath)
        {
            if (!Directory.Exists(firstPath) || !Directory.Exists(secondPath))
            {
                return false;
            }

            string[] Relative(string root) => Directory.GetFiles(root, "*", SearchOption.AllDirectories)
                .Select(f => f.Substring(root.Length).TrimStart(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar))
                .OrderBy(f => f, StringComparer.OrdinalIgnoreCase)
                .ToArray();

            var first = Relative(firstPath);
            var second = Relative(secondPath);
            return first.SequenceEqual(second, StringComparer.OrdinalIgnoreCase)
                && first.All(f => File.ReadAllBytes(System.IO.Path.Combine(firstPath, f)).SequenceEqual(File.ReadAllBytes(System.IO.Path.Combine(secondPath, f))));
        }

        private static bool Try(Action action) => Try(() =>
        {
            action();
            return true;
        }, out _);

        private static bool Try<T>(Func<T> func, out T result)
        {
            try
            {
                result = func();
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                result = default;
                return false;
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Features
{
    /// <summary>
    /// The features of a host: computer vision, native text and images where the studio is there, the explorer,
    /// variables, and the selection helper's web view and banner where the web view is.
    /// </summary>
    public class FeaturesService : IFeaturesService
    {
        protected FeaturesService(IStudioService studioService, IWebViewService webViewService, IUserSettingsService userSettingsService, IEnvironmentService environmentService)
        {
            StudioService = studioService;
            WebViewService = webViewService;
            UserSettingsService = userSettingsService;
            EnvironmentService = environmentService;
        }

        protected IStudioService StudioService { get; }

        protected IWebViewService WebViewService { get; }

        protected IUserSettingsService UserSettingsService { get; }

        protected IEnvironmentService EnvironmentService { get; }

        public virtual bool IsComputerVisionAvailable => StudioService?.IsStudioAvailable == true;

        public virtual bool IsNativeTextAvailable => StudioService?.IsStudioAvailable == true;

        public virtual bool IsImageAvailable => StudioService?.IsStudioAvailable == true;

        public virtual bool IsUiExplorerAvailable => StudioService?.IsStudioAvailable == true;

        public virtual bool IsVariableSupportEnabled => StudioService?.IsStudioAvailable == true;

        public virtual bool EnableSelectionHelperWebView => WebViewService?.IsWebViewAvailable == true;

        public virtual bool EnableSelectionHelperBanner => WebViewService?.IsWebViewAvailable == true;
    }
}

namespace UiPath.UIAutomationNext.Orchestrator
{
    /// <summary>Hands out access tokens for a scope.</summary>
    public interface IAccessProvider
    {
        Task<string> GetAccessTokenAsync(string scope = "Orchestrator", bool requestRefreshToken = false, CancellationToken token = default);
    }

    /// <summary>Where the automation server is, and who hands out its tokens.</summary>
    public class OrchestratorContext
    {
        public IAccessProvider AccessProvider { get; set; }

        public string OrchestratorUri { get; set; }
    }

    /// <summary>Requests to the automation server, with its bearer token.</summary>
    public interface IOrchestratorService
    {
        OrchestratorContext Context { get; }

        Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUri, HttpContent content, CancellationToken token);
    }

    /// <summary>Requests to the automation server over HTTP.</summary>
    public class OrchestratorService : IOrchestratorService
    {
        private static readonly HttpClient Client = new HttpClient();

        private OrchestratorService(OrchestratorContext context)
        {
            Context = context;
        }

        public OrchestratorContext Context { get; }

        public static IOrchestratorService Create(OrchestratorContext context) => new OrchestratorService(context ?? throw new ArgumentNullException(nameof(context)));

        public async Task<HttpResponseMessage> SendAsync(HttpMethod method, string relativeUri, HttpContent content, CancellationToken token)
        {
            var request = new HttpRequestMessage(method, new Uri(new Uri(Context.OrchestratorUri.TrimEnd('/') + "/"), relativeUri)) { Content = content };
            var accessToken = Context.AccessProvider is null ? null : await Context.AccessProvider.GetAccessTokenAsync(token: token);
            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            }

            return await Client.SendAsync(request, token);
        }
    }

    /// <summary>The server's system buckets: files that the server keeps for the program.</summary>
    public interface IOrchestratorSystemBucketsService
    {
        Task UploadFileAsync(string bucketName, string fileName, Stream content, CancellationToken token);
    }

    /// <summary>Writes files into a system bucket of the server; a refused request throws.</summary>
    public class OrchestratorSystemBucketsService : IOrchestratorSystemBucketsService
    {
        private readonly IOrchestratorService _orchestratorService;

        public OrchestratorSystemBucketsService(IOrchestratorService orchestratorService)
        {
            _orchestratorService = orchestratorService ?? throw new ArgumentNullException(nameof(orchestratorService));
        }

        public async Task UploadFileAsync(string bucketName, string fileName, Stream content, CancellationToken token)
        {
            var relativeUri = $"api/SystemBuckets/{Uri.EscapeDataString(bucketName)}/files?path={Uri.EscapeDataString(fileName)}";
            using var response = await _orchestratorService.SendAsync(HttpMethod.Put, relativeUri, new StreamContent(content), token);
            response.EnsureSuccessStatusCode();
        }
    }
}

namespace UiPath
{
    using System.Reflection;

    /// <summary>
    /// The settings of the running program: the folder it runs from (set at start, else the base folder) and its version
    /// (the entry assembly's file version for builds, its major.minor.build for display).
    /// </summary>
    public static class AppSettings
    {
        private static string s_appDirectory;

        public static string BuildVersion => GetEntryAssembly().GetCustomAttribute<AssemblyFileVersionAttribute>()?.Version
            ?? GetEntryAssembly().GetName().Version?.ToString();

        public static string DisplayVersion
        {
            get
            {
                var version = Version.TryParse(BuildVersion, out var parsed) ? parsed : GetEntryAssembly().GetName().Version;
                return version is null ? string.Empty : $"{version.Major}.{version.Minor}.{Math.Max(0, version.Build)}";
            }
        }

        public static void SetAppDirectory(string directory) => s_appDirectory = directory;

        public static string GetAppDirectory() => s_appDirectory ?? AppDomain.CurrentDomain.BaseDirectory;

        private static Assembly GetEntryAssembly() => Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly();
    }
}
