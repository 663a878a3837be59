/*
 * Owns the temporary folder that holds the agent's local project copy. Setup creates a uniquely
 * named folder under the system temp path and must run first, because every other member builds
 * its paths from LocalProjectFolder. ExtractProjectAsync saves the downloaded zip there and
 * unpacks it. GetProjectJsonAsync then reads project.json from the folder root, and Cleanup
 * deletes the whole folder.
 */
using System.Threading;
using System.Threading.Tasks;
using System;
using System.Diagnostics;
using System.IO;
using UiPath.Executor.Debugger.Client.Services;
using LocalizationResources = UiPath.RemoteDebugging.Agent.LocalizationResources;
using CrossPlatformPath = UiPath.Executor.Debugger.Client.Utils.CrossPlatformPath;
using UiPath.Shared;

namespace UiPath.RemoteDebugging.Agent.Services
{
    public class LocalProjectStorageService : ILocalProjectStorageService
    {
        private readonly IZipService _zipService;

        public LocalProjectStorageService(IZipService zipService)
        {
            _zipService = zipService;
        }

        public string LocalProjectFolder { get; private set; }

        public void Setup()
        {
            // Each Setup call uses a fresh GUID, so each job gets its own folder; any leftover
            // folder with that name is removed before the folder is created.
            LocalProjectFolder = CrossPlatformPath.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

            if (Directory.Exists(LocalProjectFolder))
            {
                Directory.Delete(LocalProjectFolder, true);
            }

            Directory.CreateDirectory(LocalProjectFolder);
        }

        public void Cleanup()
        {
            try
            {
                // Deletion runs through ExecuteWithRetry; any exception that still escapes is
                // traced rather than rethrown.
                ExceptionMethods.ExecuteWithRetry(() =>
                {
                    // Before Setup, or after an earlier Cleanup, the missing path or folder simply
                    // skips the delete.
                    if (!string.IsNullOrEmpty(LocalProjectFolder) && Directory.Exists(LocalProjectFolder))
                    {
                        Directory.Delete(LocalProjectFolder, true);
                    }

                    Trace.TraceInformation("Cleaned up project folder: " + LocalProjectFolder);
                }, 10, 300, false, true);
            }
            catch (Exception ex)
            {
                ex.Trace();
            }
        }

        public async Task<string> GetProjectJsonAsync(CancellationToken cancellationToken)
        {
            string projectJsonPath = CrossPlatformPath.Combine(LocalProjectFolder, "project.json");

            // project.json is expected at the root of the extracted project.
            if (!File.Exists(projectJsonPath))
            {
                throw new FileNotFoundException(LocalizationResources.strings.Agent_NoProjectJsonFound);
            }

            return await File.ReadAllTextAsync(projectJsonPath, cancellationToken);
        }

        public async Task ExtractProjectAsync(Stream zipStream, CancellationToken cancellationToken)
        {
            var localZipPath = CrossPlatformPath.Combine(LocalProjectFolder, "project.zip");
            // The zip is saved inside the project folder, so Cleanup removes it together with the
            // folder.
            using (var localProjectStream = File.OpenWrite(localZipPath))
            {
                await zipStream.CopyToAsync(localProjectStream, cancellationToken);
            }

            _zipService.ExtractToDirectory(localZipPath, LocalProjectFolder);
            // ExtractToDirectory takes no token, so cancellation is checked after it returns.
            cancellationToken.ThrowIfCancellationRequested();
        }
    }
}
