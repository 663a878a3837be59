/*
 * Builds the command line used to launch the host process. FormatArguments packs the endpoint, the
 * caller's current UI culture, the database endpoint and the expression language into
 * ProjectCleanupCliOptions. It formats them with the same CommandLine parser that Program uses to
 * read them back. The Factory delegate lets CleanupServiceProxy supply the database endpoint and
 * language, while the adapter supplies the name, callback and process observer.
 */
using System.Threading;
using UiPath.Studio.Ipc.Shared;
using UiPath.Project;
using UiPath.Studio.Ipc.Shared.Configuration;
using CommandLine;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public sealed class ProjectCleanupHostIpcFactory : IpcFactoryBase<IProjectCleanupHostIpcService, IProjectCleanupHostIpcCallback>, IProjectCleanupHostIpcFactory
    {
        private readonly string _dataBaseEndpoint;
        private readonly ExpressionLanguage _expressionLanguage;

        public ProjectCleanupHostIpcFactory(
            string friendlyName,
            string databaseEndpoint,
            ExpressionLanguage expressionLanguage,
            IProjectCleanupHostIpcCallback callback,
            IProcessObserver processObserver,
            IpcFactoryBaseServices services
            )
            : base(friendlyName, callback, processObserver, services)
        {
            _dataBaseEndpoint = databaseEndpoint;
            _expressionLanguage = expressionLanguage;
        }

        /// <summary>
        /// The executable name comes from Utils.
        /// </summary>
        protected override string AppName => Utils.AppName;

        protected override string FormatArguments(string endpoint)
        {
            var options = new ProjectCleanupCliOptions
            {
                Culture = Thread.CurrentThread.CurrentUICulture.Name,
                Endpoint = endpoint,
                DatabaseEndpoint = _dataBaseEndpoint,
                ExpressionLanguage = _expressionLanguage
            };

            // The shared parser keeps option names and formats the same on both sides of the
            // launch.
            return Parser.Default.FormatCommandLine(options);
        }

        public delegate IProjectCleanupHostIpcFactory Factory(string friendlyName, IProjectCleanupHostIpcCallback callback, IProcessObserver processObserver);
    }
}
