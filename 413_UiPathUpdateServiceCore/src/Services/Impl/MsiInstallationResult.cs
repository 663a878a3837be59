/*
 * Tracks one installer process run for an updatable product, together with that product's log
 * file. Reading ProcessTask starts the process once and stores its exit code when it ends, and
 * InstallLog opens readers on the log. Dispose closes every reader opened so far and then deletes
 * the log file, so the log must be read before disposal.
 */
using System.Diagnostics;
using UiPath.UpdateService.Core.Helpers;
using UiPath.UpdateService.Core.Storage.Impl;

namespace UiPath.UpdateService.Core.Services.Impl
{
    internal sealed class MsiInstallationResult : IDisposable
    {
        private readonly UpdatableProduct _updatableProduct;
        private readonly List<IDisposable> disposableStreams = new();
        private Task _processTask;

        public MsiInstallationResult(UpdatableProduct updatableProduct, Process process)
        {
            _updatableProduct = updatableProduct;

            Process = process;
        }

        public int ExitCode { get; set; }

        /// <summary>
        /// Each read opens a new stream and reader and registers both for Dispose. It returns null
        /// when the log file does not exist.
        /// </summary>
        public StreamReader InstallLog
        {
            get
            {
                if (!File.Exists(_updatableProduct.LogsFilePath))
                    return null;

                var stream = _updatableProduct.LogsFilePath.OpenUnsafe();
                StreamReader reader = new(stream);

                disposableStreams.Add(stream);
                disposableStreams.Add(reader);
                    

                return reader;
            }
        }

        public Process Process { get; }

        public Task ProcessTask
        {
            get
            {
                // The task is cached, so the process starts only on the first read. ExitCode keeps
                // its previous value until this task completes.
                return _processTask ??= Task.Run(async () =>
                {
                    Process.Start();
                    await Process.WaitForExitAsync();
                    ExitCode = Process.ExitCode;
                });
            }
        }

        public void Dispose()
        {
            foreach (var disposable in disposableStreams)
            {
                disposable.Dispose();
            }

            if (File.Exists(_updatableProduct.LogsFilePath))
            {
                File.Delete(_updatableProduct.LogsFilePath);
            }
        }
    }
}
