// Stand-in for the UI-automation library's own host services (see the csproj) that part 400 resolves from the
// library's service container: the program's registry entries (startup, protocol handler, the organization and
// tenant that an administrator set), the applications and addresses that selections leave out, the registrable
// domain of an address, the scripts embedded in the loaded assemblies, images, the chosen projects, the UI thread's
// synchronization context, the host's features (no studio or web view hosts a standalone program), and the
// platform access that a host hands in (a sign-in service: nothing is answered before the host hands its provider).
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Net;
using Microsoft.Win32;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.UIAutomationNext.Services
{
    /// <summary>The program's entries under the current user's registry: the Run key and the URL protocol's class.</summary>
    public class WindowsRegistryService : IWindowsRegistryService
    {
        private const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";
        private const string ClipboardAIKey = @"Software\UiPath\ClipboardAI";

        public void RegisterApplicationForWindowsStartup(string applicationName, string path)
        {
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            key.SetValue(applicationName, Quote(path));
        }

        public void UnregisterApplicationFromWindowsStartup(string applicationName)
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey, true);
            key?.DeleteValue(applicationName, false);
        }

        public bool IsApplicationRegisteredForWindowsStartup(string applicationName, string path)
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey);
            return string.Equals(key?.GetValue(applicationName) as string, Quote(path), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Makes the protocol's addresses start the program with the address as its argument; false where the registry refuses.</summary>
        public bool RegisterProtocolHandler(string applicationName, string path, string protocol)
        {
            try
            {
                using var key = Registry.CurrentUser.CreateSubKey($@"Software\Classes\{protocol}");
                key.SetValue(string.Empty, $"URL:{applicationName}");
                key.SetValue("URL Protocol", string.Empty);
                using var command = key.CreateSubKey(@"shell\open\command");
                command.SetValue(string.Empty, $"{Quote(path)} \"%1\"");
                return true;
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is System.Security.SecurityException || e is IOException)
            {
                return false;
            }
        }

        /// <summary>The organization and tenant that an administrator set for the machine (else for the user); nulls where none is set.</summary>
        public (string Organization, string Tenant) GetClipboardAIOrgTenant()
        {
            foreach (var hive in new[] { Registry.LocalMachine, Registry.CurrentUser })
            {
                using var key = hive.OpenSubKey(ClipboardAIKey);
                if (key?.GetValue("Organization") is string organization)
                {
                    return (organization, key.GetValue("Tenant") as string);
                }
            }

            return (null, null);
        }

        private static string Quote(string path) => $"\"{path}\"";
    }

    /// <summary>Selections leave out this program's own windows.</summary>
    public class ApplicationFilterService : IApplicationFilterService
    {
        private static readonly string CurrentProcessName = Process.GetCurrentProcess().ProcessName;

        /// <summary>The name as the driver gives it (with or without ".exe") against this process's name.</summary>
        public bool IsCurrentProcess(string processName) =>
            !string.IsNullOrEmpty(processName)
            && string.Equals(Path.GetFileNameWithoutExtension(processName), CurrentProcessName, StringComparison.OrdinalIgnoreCase);

        public bool IsSelectionIgnoredApplication(IUiNodeX node, string processName) => IsCurrentProcess(processName);
    }

    /// <summary>Lets web and file addresses through; no address passes too; any other scheme (a browser's own pages, scripts) throws.</summary>
    public class UrlFilterService : IUrlFilterService
    {
        public Task EnsureValid(string url)
        {
            if (!string.IsNullOrEmpty(url)
                && !(Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps || uri.IsFile)))
            {
                throw new ArgumentException($"The address '{url}' is not allowed.", nameof(url));
            }

            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The registrable domain of an address: its last two labels, three where the second last is a second-level
    /// label under a country code (example.co.uk); an IP address or a one-label host stays whole.
    /// </summary>
    public class DomainParserService : IDomainParserService
    {
        private static readonly HashSet<string> SecondLevelLabels = new(StringComparer.OrdinalIgnoreCase) { "co", "com", "org", "net", "gov", "edu", "ac", "or", "ne", "go" };

        public string GetRegistrableDomain(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Host))
            {
                return null;
            }

            var labels = uri.Host.Split('.');
            if (IPAddress.TryParse(uri.Host, out _) || labels.Length < 3)
            {
                return uri.Host;
            }

            var take = labels[labels.Length - 1].Length == 2 && SecondLevelLabels.Contains(labels[labels.Length - 2]) ? 3 : 2;
            return string.Join(".", labels.Skip(labels.Length - take));
        }

        public string GetRegistrableDomainOrLocalFile(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? Path.GetFileName(uri.LocalPath) : GetRegistrableDomain(url);
    }

    /// <summary>The text of a script that a loaded assembly embeds as NAME.js; a missing script throws.</summary>
    public class EmbeddedResourceService : IEmbeddedResourceService
    {
        public string GetResourceText(EmbeddedResource resource)
        {
            var suffix = $".{resource}.js";
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                var name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(suffix, StringComparison.OrdinalIgnoreCase));
                if (name != null)
                {
                    using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
                    return reader.ReadToEnd();
                }
            }

            throw new FileNotFoundException($"No loaded assembly embeds the script {resource}.js.");
        }
    }

    /// <summary>Images from base64 and files, cropped; and the pixels in which two screenshots differ.</summary>
    public class ImageService : IImageService, IVisionService
    {
        public Bitmap CropImage(Image image, Rectangle area)
        {
            using var source = new Bitmap(image);
            return source.Clone(Rectangle.Intersect(area, new Rectangle(Point.Empty, source.Size)), source.PixelFormat);
        }

        public Image GetImage(string base64) => Image.FromStream(new MemoryStream(Convert.FromBase64String(base64)));

        public bool TryLoadImage(string path, out string base64, out Size size)
        {
            try
            {
                using var image = Image.FromFile(path);
                using var stream = new MemoryStream();
                image.Save(stream, ImageFormat.Png);
                base64 = Convert.ToBase64String(stream.ToArray());
                size = image.Size;
                return true;
            }
            catch (Exception e) when (e is IOException || e is OutOfMemoryException || e is ArgumentException)
            {
                base64 = null;
                size = Size.Empty;
                return false;
            }
        }

        public Point[] GetDifferentPixels(Bitmap before, Bitmap after)
        {
            var points = new List<Point>();
            for (var y = 0; y < Math.Max(before.Height, after.Height); y++)
            {
                for (var x = 0; x < Math.Max(before.Width, after.Width); x++)
                {
                    var inBefore = x < before.Width && y < before.Height;
                    var inAfter = x < after.Width && y < after.Height;
                    if (inBefore != inAfter || before.GetPixel(x, y) != after.GetPixel(x, y))
                    {
                        points.Add(new Point(x, y));
                    }
                }
            }

            return points.ToArray();
        }
    }

    /// <summary>The document understanding project that the host chose.</summary>
    public class DocumentUnderstandingProjectService : IDocumentUnderstandingProjectService
    {
        public string ProjectId { get; private set; }

        public void SetProject(string projectId) => ProjectId = projectId;
    }

    /// <summary>The folder of the host's projects.</summary>
    public class ProjectService : IProjectService
    {
        public string FolderPath { get; private set; }

        public void Initialize(string folderPath) => FolderPath = folderPath;
    }

    /// <summary>The synchronization context of the thread that initialized it.</summary>
    public class SynchronizationContextService : ISynchronizationContextService
    {
        public SynchronizationContext Context { get; private set; }

        public void Initialize() => Context = SynchronizationContext.Current;
    }

    /// <summary>A standalone program's host: no studio, no web view, no host debug mode.</summary>
    public class StandaloneHostService : IStudioService, IWebViewService, IUserSettingsService
    {
        public bool IsStudioAvailable => false;

        public bool IsWebViewAvailable => false;

        public bool IsDebugModeEnabled => false;
    }

    /// <summary>
    /// The platform's access, from the provider that the host hands in: its tokens, and its resources' addresses
    /// (the semantic proxy's base, the automation server, the text-to-workflow service). Before that, and for what
    /// the provider doesn't name (the tenant, the feedback address), it answers null.
    /// </summary>
    public class AccessProviderService : IAccessProviderService
    {
        private UiPath.UIAutomationNext.Extensions.IAccessProvider _accessProvider;

        public bool IsInitialized => _accessProvider != null;

        public void Initialize(UiPath.UIAutomationNext.Extensions.IAccessProvider accessProvider) => _accessProvider = accessProvider;

        public Task<string> GetAiFabricAccessTokenAsync(bool forceRefresh) =>
            _accessProvider?.GetAccessTokenAsync("AiFabric", forceRefresh) ?? Task.FromResult<string>(null);

        public async Task<string> GetServicesBaseUrlAsync(bool forceRefresh) => (await GetResourceUrlAsync("SemanticProxy"))?.TrimEnd('/');

        public Task<string> GetTextToWorkflowUrl() => GetResourceUrlAsync("autopilotstudio");

        public Task<string> GetResourceUrlAsync(string resource) =>
            _accessProvider?.GetResourceURL(resource) ?? Task.FromResult<string>(null);

        public Task<string> GetTenantIdAsync() => Task.FromResult<string>(null);

        public Task<string> GetJiraFeedbackUrlAsync() => Task.FromResult<string>(null);
    }
}
