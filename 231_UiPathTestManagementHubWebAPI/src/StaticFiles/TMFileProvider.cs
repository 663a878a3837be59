/*
 * Serves single-page-app static files from a physical directory and registers that provider
 * through an application-builder extension. Only requests for /index.html are wrapped in
 * DefaultPageFileInfo. All other paths, directory listings and change watching go directly to the
 * physical provider.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Primitives;

namespace UiPath.TestManagementHub.WebAPI.StaticFiles;

public static class TMFileProviderExtensions
{
    public static void UseTMSpaStaticFiles(this IApplicationBuilder applicationBuilder, string webContentRootPath)
    {
        applicationBuilder.UseSpaStaticFiles(new StaticFileOptions
        {
            FileProvider = new TMFileProvider(webContentRootPath)
        });
    }
}

public class TMFileProvider : IFileProvider
{
    private readonly PhysicalFileProvider _fileProvider;

    public TMFileProvider(string rootPath)
    {
        _fileProvider = new PhysicalFileProvider(rootPath);
    }

    public IDirectoryContents GetDirectoryContents(string subpath) => _fileProvider.GetDirectoryContents(subpath);
    public IFileInfo GetFileInfo(string subpath)
    {
        var fileInfo = _fileProvider.GetFileInfo(subpath);

        if (subpath == "/index.html")
        {
            // The path base passed here is empty, so the wrapper treats the page as static and
            // returns the inner file's stream and metadata unchanged.
            return new DefaultPageFileInfo(fileInfo, string.Empty);
        }

        return fileInfo;
    }

    public IChangeToken Watch(string filter) => _fileProvider.Watch(filter);
}
