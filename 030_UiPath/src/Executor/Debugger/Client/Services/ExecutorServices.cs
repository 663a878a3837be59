using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;
using UiPath.Executor.Debugger.Client.Utils;

namespace UiPath.Executor.Debugger.Client.Services
{
    /// <summary>Sends a log line to the debugging client.</summary>
    public interface IExecutorLogger
    {
        Task LogAsync(LogReceivedArgs log);
    }

    /// <summary>Brings a client's project to this machine before the executor runs it.</summary>
    public interface IProjectSetupService
    {
        Task SetupAsync(ExecutionStartOptionsSlim startOptions, IProjectDownloadService downloadService = null, CancellationToken cancellationToken = default);

        void Cleanup();
    }

    /// <summary>Where the project and its files are fetched from.</summary>
    public interface IProjectDownloadService
    {
        Task Configure(ExecutionStartOptionsSlim startOptions);

        Task<Stream> GetFile(string filePath);

        Task<Stream> GetProject();

        Task<IEnumerable<string>> GetPeerNugetFeeds();

        Task Cleanup();
    }

    public interface IZipService
    {
        void ExtractToDirectory(string zipPath, string destinationFolder);
    }

    public class ZipService : IZipService
    {
        public void ExtractToDirectory(string zipPath, string destinationFolder) =>
            ZipFile.ExtractToDirectory(zipPath, destinationFolder, overwriteFiles: true);
    }
}
