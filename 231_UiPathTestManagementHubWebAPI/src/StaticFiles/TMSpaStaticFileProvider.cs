/*
 * Registers a singleton SPA static file provider whose file provider is a TMFileProvider rooted at
 * the configured build folder. The factory applies the optional configuration delegate to the
 * options instance and checks RootPath. The provider then resolves that path against the host's
 * content root.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.SpaServices.StaticFiles;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;

namespace UiPath.TestManagementHub.WebAPI.StaticFiles;

public static class TMSpaStaticFileProviderExtensions
{
    public static void AddTMSpaStaticFiles(this IServiceCollection services, Action<SpaStaticFilesOptions> configuration = null)
    {
        // Because this is a factory registration, the RootPath check and its exception happen the
        // first time the provider is resolved, not at registration.
        services.AddSingleton<ISpaStaticFileProvider>(serviceProvider =>
        {
            var optionsAccessor = serviceProvider.GetService<IOptions<SpaStaticFilesOptions>>();
            var options = optionsAccessor.Value;

            configuration?.Invoke(options);

            if (string.IsNullOrEmpty(options.RootPath))
            {
                throw new InvalidOperationException("No RootPath was set on the SpaStaticFilesOptions.");
            }

            return new TMSpaStaticFileProvider(serviceProvider, options);
        });
    }
}

public class TMSpaStaticFileProvider : ISpaStaticFileProvider
{
    public TMSpaStaticFileProvider(IServiceProvider serviceProvider, SpaStaticFilesOptions options)
    {
        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        if (string.IsNullOrEmpty(options.RootPath))
        {
            throw new ArgumentException($"The {nameof(options.RootPath)} property of {nameof(options)} cannot be null or empty.");
        }

        var env = serviceProvider.GetRequiredService<IWebHostEnvironment>();

        var srcDir = Path.Combine(env.ContentRootPath, options.RootPath);
        // If the folder does not exist, FileProvider is left null.
        if (Directory.Exists(srcDir))
        {
            FileProvider = new TMFileProvider(srcDir);
        }
    }

    public IFileProvider FileProvider { get; }
}
