/*
 * Wraps a static file so that reading it can rewrite the HTML base tag to a configured path base.
 * With a null, empty or whitespace path base, every member passes straight through to the wrapped
 * file.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Extensions.FileProviders;

namespace UiPath.TestManagementHub.WebAPI.StaticFiles;

public class DefaultPageFileInfo : IFileInfo
{
    private readonly IFileInfo _inner;
    private readonly string _pathBase;
    private readonly bool _isDynamic;

    public DefaultPageFileInfo(IFileInfo inner, string pathBase = null)
    {
        _inner = inner;
        _pathBase = pathBase;
        _isDynamic = !string.IsNullOrWhiteSpace(_pathBase);
    }

    public bool Exists => _inner.Exists;
    public long Length => _inner.Length;
    /// <summary>
    /// When rewriting, no physical path is exposed and the modification time is reported as now, so
    /// the response comes from the rewritten stream rather than the file on disk.
    /// </summary>
    public string PhysicalPath => _isDynamic ? null : _inner.PhysicalPath;
    public string Name => _inner.Name;
    public DateTimeOffset LastModified => _isDynamic ? DateTimeOffset.UtcNow : _inner.LastModified;
    public bool IsDirectory => _inner.IsDirectory;

    public Stream CreateReadStream()
    {
        if (!_isDynamic)
        {
            return _inner.CreateReadStream();
        }

        using var fileStream = _inner.CreateReadStream();
        using var reader = new StreamReader(fileStream);
        var content = reader.ReadToEnd();
        // For a path base of "/tmh", `<base href="/"` becomes `<base href="/tmh/"`. Only that
        // exact attribute prefix is matched, and the result is re-encoded as UTF-8.
        content = content.Replace("<base href=\"/\"", "<base href=\"" + _pathBase + "/\"");
        return new MemoryStream(Encoding.UTF8.GetBytes(content));
    }
}
