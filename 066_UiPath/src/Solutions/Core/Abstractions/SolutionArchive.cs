/*
 * Holds the JSON texts and files read from a solution package zip, and disposes that zip together
 * with its files. Configurations and locks are keyed by name case-insensitively, and "default" is
 * reachable through dedicated properties. Each archive file copies its entry into memory on first
 * read, then hands back the same buffer, rewound, on every later read.
 */
using System.IO.Compression;

namespace UiPath.Solutions.Core.Abstractions;

public sealed class SolutionArchive : IDisposable
{
    public const string PackageCurrentVersion = "v1";
    public const string DefaultConfigurationName = "default";

    /// <summary>
    /// The current package version is the only supported one.
    /// </summary>
    public static readonly IReadOnlyList<string> SupportedPackageVersions = new[] { PackageCurrentVersion };

    private readonly ZipArchive _zipArchive;
    private bool _disposed = false;

    public SolutionArchive(ZipArchive zipArchive)
    {
        _zipArchive = zipArchive;
        ResourcesJson = string.Empty;
        MetadataJson = string.Empty;
        SettingsJson = string.Empty;
        PackageInfoJson = string.Empty;
        // Case-insensitive keys let "Default" match the default lookup.
        ConfigurationsJson = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        LocksJson = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Files = new List<SolutionArchiveFile>();
    }

    public string ResourcesJson { get; set; }
    public string MetadataJson { get; set; }
    public string SettingsJson { get; set; }
    public string PackageInfoJson { get; set; }
    public Dictionary<string, string> ConfigurationsJson { get; set; }
    public Dictionary<string, string> LocksJson { get; set; }
    public List<SolutionArchiveFile> Files { get; set; }


    public string? DefaultConfiguration => ConfigurationsJson.TryGetValue(DefaultConfigurationName, out var json) ? json : null;

    public string? DefaultLocks => LocksJson.TryGetValue(DefaultConfigurationName, out var json) ? json : null;

    public void Dispose()
    {
        if (!_disposed)
        {
            // Files are disposed before their zip. The flag makes repeated Dispose calls do
            // nothing.
            Files.ForEach(x => x.Dispose());
            _zipArchive.Dispose();
            _disposed = true;
        }
    }
}

public sealed class SolutionArchiveFile : IDisposable
{
    private readonly ZipArchiveEntry _zipEntry;
    private Stream? _content;
    private bool _disposed;

    public SolutionArchiveFile(ZipArchiveEntry zipEntry)
    {
        _zipEntry = zipEntry;
        FullPath = _zipEntry.FullName;
    }

    public string FullPath { get; }

    public Stream GetContent()
    {
        if (_disposed)
        {
            throw new InvalidOperationException("Archive file already disposed");
        }

        // The entry is opened once, and later calls reuse the in-memory copy.
        if (_content is null)
        {
            _content = new MemoryStream();
            var stream = _zipEntry.Open();
            stream.CopyTo(_content);
            stream.Dispose();
        }

        // Rewinding lets each caller read from the start. All callers share one stream, so one
        // caller's reads move the others' position.
        _content.Position = 0;

        return _content;
    }

    public void Dispose()
    {
        if (!_disposed)
        {
            _content?.Dispose();
            _content = null;
            _disposed = true;
        }
    }
}
