/*
 * Builds IPC proxies for the repair process. The base class handles the connection, and this class
 * supplies the executable name and a command line that carries the endpoint and the UI culture.
 */
using System.Threading;
using CommandLine;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.WebServiceRepair.Shared.CLI;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;

namespace UiPath.Studio.WebServiceRepair.Shared.Services
{
    public sealed class WebServiceRepairIpcFactory : IpcFactoryBase<IWebServiceRepairIpcService, IWebServiceRepairIpcCallback>, IWebServiceRepairIpcFactory
    {
        public delegate IWebServiceRepairIpcFactory Factory(
            string friendlyName,
            IWebServiceRepairIpcCallback callback,
            IProcessObserver processObserver);

        public WebServiceRepairIpcFactory(
            string friendlyName,
            IWebServiceRepairIpcCallback callback,
            IProcessObserver processObserver,
            IpcFactoryBaseServices services)
            : base(friendlyName, callback, processObserver, services)
        {
        }

        protected override string AppName => WebServiceRepairUtils.GetAppName();

        /// <summary>
        /// The culture is read when the arguments are formatted, so it follows the thread that asks
        /// for them.
        /// </summary>
        protected override string FormatArguments(string endpoint) =>
            Parser.Default.FormatCommandLine(new CliOptions { Culture = Thread.CurrentThread.CurrentUICulture.Name, Endpoint = endpoint });

        /// <summary>
        /// Indexes 0 and 1 keep the endpoint as it is, and from 2 on a suffix is added, so ("ep",
        /// 3) gives "ep-3".
        /// </summary>
        public static string FormatEndpoint(string endpoint, uint index = 0) => index < 2 ? endpoint : $"{endpoint}-{index}";
    }
}
