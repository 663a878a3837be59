/*
 * Wraps an HTTP handler so that each successful request for a URL ending in ".nupkg" reports a
 * Started download event to the install command. It then waits on NuGet's static protocol
 * diagnostics for the matching HTTP event, which yields a logged Finished or Failed outcome and a
 * second status event.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NuGet.Common;
using NuGet.Protocol.Events;

namespace UiPath.NuGet;

internal sealed class PackageDownloadInterceptor : DelegatingHandler
{
    private readonly InstallPackageCommand _installPackageCommand;

    public PackageDownloadInterceptor(HttpMessageHandler inner, InstallPackageCommand installPackageCommand) : base(inner)
    {
        _installPackageCommand = installPackageCommand;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // The inner handler runs first, so a non-success status sends no events.
        var response = await base.SendAsync(request, cancellationToken);
        var packageUrl = request.RequestUri.ToString();
        if (packageUrl.EndsWith(".nupkg") && response.IsSuccessStatusCode)
            MonitorDownload(packageUrl, response.Content.Headers.ContentLength);

        return response;
    }

    private void MonitorDownload(string packageUrl, long? packageSize)
    {
        // PackageSizeInBytes stays null when the response has no Content-Length header.
        _installPackageCommand.SendPackageDownloadEvent(new PackageDownloadStatus(packageUrl, PackageDownloadState.Started) { PackageSizeInBytes = packageSize });

        void HttpEventHandler(ProtocolDiagnosticHttpEvent httpEvent)
        {
            // Events for other URLs are ignored and leave this handler subscribed.
            if (!string.Equals(packageUrl, httpEvent.Url.ToString(), StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var downloadState = httpEvent.IsSuccess
                ? PackageDownloadState.Finished
                : PackageDownloadState.Failed;
            _installPackageCommand.Logger.Log(LogLevel.Information, $"{downloadState} downloading {packageUrl} Duration: {httpEvent.EventDuration} Package size: {packageSize} bytes");

            _installPackageCommand.SendPackageDownloadEvent(new PackageDownloadStatus(packageUrl, downloadState));

            // Unsubscribing here makes the handler fire once per monitored download.
            ProtocolDiagnostics.HttpEvent -= HttpEventHandler;
        }

        ProtocolDiagnostics.HttpEvent += HttpEventHandler;
    }
}
