/*
 * Runs a runner type in a separate test host process and returns its typed result. A fresh service
 * locator is wired with IPC client services, the test host factory, the controller and the file
 * system. The controller is then initialized and sent the runner's name, assembly location and
 * serialized argument, and the reply is unwrapped and cast to TRes. Close is awaited whether or
 * not these steps succeed.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.App.ServiceLocator;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Configuration;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Tests.Common.IsolationUtils;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    public static class RunInIsolationNet6
    {
        public static async Task<TRes> Run<TRunner, TArg, TRes>(TArg args, IReadOnlyCollection<string> assemblyPaths)
            where TRunner : IRunInIsolation<TArg, TRes>
        {
            var locator = ServiceLocator.New();

            UiPath.Studio.Ipc.Shared.Configuration.ServiceRegistry.RegisterClientServices<IIsolationHost, IIsolationHostCallback>(locator);

            locator.RegisterType<ITestHostFactory, TestHostFactory>();
            locator.RegisterType<ITestHostProcessController, TestHostProcessController>();
            locator.RegisterType<IFileSystem, FileSystem>();

            UiPath.Studio.App.Desktop.Wrappers.ServiceRegistry.Register(locator);

            var controller = locator.ResolveType<ITestHostProcessController>();
            TRes result = default;

            try
            {
                await controller.Initialize();

                var hostArgs = new IsolationRunArgs()
                {
                    RunnerFullName = typeof(TRunner).FullName,
                    RunnerAssemblyFullName = typeof(TRunner).Assembly.Location,
                    Args = BinaryValueFactory.Create(args),
                    Assemblies = assemblyPaths,
                };

                var serializedResult = await controller.Run(hostArgs);

                // A null reply leaves the result at default(TRes), for example null or 0.
                if (serializedResult != null)
                {
                    result = (TRes)serializedResult.Unwrap();
                }
            }
            finally
            {
                // Runs even when Initialize or Run throws, so the controller is closed on every
                // path.
                await controller.Close();
            }

            return result;
        }
    }
}
