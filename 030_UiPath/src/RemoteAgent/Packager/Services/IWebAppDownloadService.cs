/*
 * Declares a cancellable asynchronous download for a project path, driven by the packager start
 * options.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.RemoteAgent.Packager.Models;

namespace UiPath.RemoteAgent.Packager.Services
{
    public interface IWebAppDownloadService
    {
        Task DownloadAsync(string projectPath, StartPackagerOptions packOptions, CancellationToken cancellationToken);
    }
}
