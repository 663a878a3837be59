/*
 * This is the workflow-side file system, which forwards delete, move and open-for-write calls to
 * the shell proxy and awaits them as tasks. Connect must run before any of these calls, because
 * each one uses the stored proxy. IsEnabled holds the proxy's value read at connection and any
 * later value the proxy pushes through SetEnabled.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.Platform.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.ObjectBrowser.Platform
{
    public class PlatformFileSystemProxyClient : MarshalByRefServiceBase, IDuplexService<IPlatformFileSystemProxy>, IPlatformFileSystemProxyClient, IPlatformFileSystem
    {
        private IPlatformFileSystemProxy _proxy;

        public PlatformFileSystemProxyClient(IFileSystem fileSystem)
        {
            FileSystem = fileSystem;
        }

        /// <summary>
        /// FileSystem is the injected file system exposed to callers; the forwarded operations here
        /// do not use it.
        /// </summary>
        public IFileSystem FileSystem { get; }

        public bool IsEnabled { get; private set; }

        public void Connect(IPlatformFileSystemProxy proxy)
        {
            _proxy = proxy;
            IsEnabled = _proxy.IsEnabled;
        }

        /// <summary>
        /// Both the proxy's awaitable and the wrapper from AsAwaitable are disposed after the
        /// await, whether it completes or throws.
        /// </summary>
        public async Task DeleteDirectoryAsync(string directory)
        {
            using (var awaitable = _proxy.DeleteDirectoryAsync(directory))
            using (var awaitableTask = awaitable.AsAwaitable())
            {
                await awaitableTask;
            }
        }

        public async Task DeleteFileAsync(string file)
        {
            using (var awaitable = _proxy.DeleteFileAsync(file))
            using (var awaitableTask = awaitable.AsAwaitable())
            {
                await awaitableTask;
            }
        }

        public async Task MoveDirectoryAsync(string sourcePath, string destinationPath)
        {
            using (var awaitable = _proxy.MoveDirectoryAsync(sourcePath, destinationPath))
            using (var awaitableTask = awaitable.AsAwaitable())
            {
                await awaitableTask;
            }
        }

        public async Task OpenWrite(string file)
        {
            using (var awaitable = _proxy.OpenWrite(file))
            using (var awaitableTask = awaitable.AsAwaitable())
            {
                await awaitableTask;
            }
        }

        /// <summary>
        /// The proxy calls this on connection and whenever its file system's operations change.
        /// </summary>
        public void SetEnabled(bool isEnabled)
        {
            IsEnabled = isEnabled;
        }
    }

}
