/*
 * This is the shell-side half of a cross-domain file system bridge. Each public operation wraps an
 * extended file system call in an AppDomainAwaitable that runs it through the dispatcher and
 * yields true once it finishes. On connection the proxy hands itself to the client service and
 * pushes the enabled state, and it pushes that state again whenever the file system reports
 * changed operations. OpenWrite asks for read-write access and throws an IOException, tagged with
 * ExceptionKeys entries, when that access is not granted.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.App;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Platform
{
    public class PlatformFileSystemProxy : MarshalByRefServiceProxyBase<IPlatformFileSystemProxyClient>, IPlatformFileSystemProxy
    {
        private readonly IDispatcherService _dispatcherService;
        private readonly IExtendedFileSystem _extendedFileSystem;

        public PlatformFileSystemProxy(
            IAppDomainController appDomainController,
            IDispatcherService dispatcherService,
            IExtendedFileSystem extendedFileSystem)
            : base(appDomainController)
        {
            _dispatcherService = dispatcherService;
            _extendedFileSystem = extendedFileSystem;
            // Only file systems that report operation changes are subscribed to; for any other,
            // the enabled state sent on connection never changes.
            if (_extendedFileSystem is IFileSystemOperationsInfo operationsInfo)
            {
                operationsInfo.OnFileSystemOperationsChanged += OnFileSystemOperationsChanged;
            }
        }

        /// <summary>
        /// OpenWriteInternal uses the string names of these values as keys in IOException.Data.
        /// </summary>
        public enum ExceptionKeys
        {
            None,
            Source,
            FileName,
            AccessDeniedReason
        }

        /// <summary>
        /// This is true only when the file system reports non-default operations. If the file
        /// system does not implement IFileSystemOperationsInfo, the null falls back to true, which
        /// negates to false.
        /// </summary>
        public bool IsEnabled => !((_extendedFileSystem as IFileSystemOperationsInfo)?.HasDefaultFileSystemOperations ?? true);

        public AppDomainAwaitable<bool> DeleteDirectoryAsync(string directory)
        {
            return InvokeOnDispatcher(async ct =>
            {
                var directoryInfo = _extendedFileSystem.DirectoryInfo.FromDirectoryName(directory);
                await _extendedFileSystem.DeleteAsync(directoryInfo);
            });
        }

        public AppDomainAwaitable<bool> DeleteFileAsync(string file)
        {
            return InvokeOnDispatcher(async ct =>
            {
                var fileInfo = _extendedFileSystem.FileInfo.FromFileName(file);
                await _extendedFileSystem.DeleteAsync(fileInfo);
            });
        }

        public AppDomainAwaitable<bool> MoveDirectoryAsync(string sourcePath, string destinationPath)
        {
            return InvokeOnDispatcher(async ct =>
            {
                var sourceInfo = _extendedFileSystem.DirectoryInfo.FromDirectoryName(sourcePath);
                var destinationInfo = _extendedFileSystem.DirectoryInfo.FromDirectoryName(destinationPath);

                await _extendedFileSystem.MoveAsync(sourceInfo, destinationInfo);
            });
        }

        public AppDomainAwaitable<bool> OpenWrite(string file)
        {
            return InvokeOnDispatcher(async ct =>
            {
                var fileInfo = _extendedFileSystem.FileInfo.FromFileName(file);
                await OpenWriteInternal(fileInfo);
            });
        }

        /// <summary>
        /// The client's Connect reads IsEnabled from this proxy, and SetEnabled then sends the same
        /// state explicitly.
        /// </summary>
        protected override void OnAfterConnectToInnerService()
        {
            base.OnAfterConnectToInnerService();
            (InnerService as IDuplexService<IPlatformFileSystemProxy>).Connect(this);
            InnerService?.SetEnabled(IsEnabled);
        }

        /// <summary>
        /// Runs the action on the dispatcher inside an AppDomainAwaitable and passes it the
        /// awaitable's token. The awaitable yields true only after the awaited dispatcher call has
        /// returned.
        /// </summary>
        private AppDomainAwaitable<bool> InvokeOnDispatcher(Func<CancellationToken, Task> fsAction)
        {
            return new AppDomainAwaitable<bool>(async ct =>
            {
                await _dispatcherService.InvokeAsync(async () => await fsAction(ct));
                return true;
            });
        }

        /// <summary>
        /// Re-sends IsEnabled to the connected client; while no client is connected, InnerService
        /// is null and nothing is sent.
        /// </summary>
        private void OnFileSystemOperationsChanged(object sender, EventArgs e)
        {
            InnerService?.SetEnabled(IsEnabled);
        }

        /// <summary>
        /// Requests read-write access; if a lesser mode is granted, the first edit check that
        /// denies editing supplies the message and reason for the exception.
        /// </summary>
        private async Task OpenWriteInternal(FileInfoBase fileInfo)
        {
            var result = await _extendedFileSystem.BeginAccessAsync(new BeginAccessArgs(fileInfo, AccessMode.ReadWrite));
            if (result.AccessMode != AccessMode.ReadWrite)
            {
                // FirstOrDefault yields null when no check denies editing; the message is then
                // empty and the AccessDeniedReason key is left out.
                var editResult = _extendedFileSystem.IsEditingAllowed(fileInfo).FirstOrDefault(r => !r.IsEditingAllowed);
                var exception = new IOException(editResult?.Reason ?? string.Empty);
                // Source and FileName are set on every such exception, so the caller can tell
                // which proxy and file failed.
                exception.Data[ExceptionKeys.Source.ToString()] = nameof(PlatformFileSystemProxy);
                exception.Data[ExceptionKeys.FileName.ToString()] = fileInfo.FullName;
                if (editResult != null)
                {
                    exception.Data[ExceptionKeys.AccessDeniedReason.ToString()] = editResult.Reason;
                }

                throw exception;
            }
        }
    }
}
