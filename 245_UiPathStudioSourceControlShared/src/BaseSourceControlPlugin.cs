/*
 * Provides a generic base for source control plugins: it registers a supplied provider with the
 * source control service when the plugin initializes, and lets derived plugins register
 * command-line handlers. The provider, service and resolver come in through the constructor and
 * are kept for the plugin's life. Handler registration only has an effect when the application
 * runs from the command line, and any exception from resolving or registering is traced rather
 * than rethrown.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Plugin;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared
{
    public abstract class BaseSourceControlPlugin<T>: PluginBase where T : ISourceControlProvider
    {
        protected readonly IServiceResolver _serviceResolver;
        private readonly T _sourceControlProvider;
        private readonly ISourceControlService _sourceControlService;

        protected BaseSourceControlPlugin(T sourceControlProvider,
                                          ISourceControlService sourceControlService,
                                          IServiceResolver serviceResolver,
                                          IApplicationInfoService applicationInfoService): base(applicationInfoService)
        {
            _sourceControlProvider = sourceControlProvider;
            _sourceControlService = sourceControlService;
            _serviceResolver = serviceResolver;
        }

        public override void Dispose() { }

        protected override Task Initialize()
        {
            // Registration is synchronous, so an already completed task is returned.
            _sourceControlService.RegisterSourceControlProvider(_sourceControlProvider);
            return Task.CompletedTask;
        }

        protected void RegisterCommandHandler<TCommandHandler>()
            where TCommandHandler: ICommandLineHandler
        {
            // In interactive sessions no handler is resolved or registered.
            if (!_applicationInfoService.IsCommandLine)
            {
                return;
            }

            try
            {
                _serviceResolver.ResolveType<ICommandLineService>().Register(_serviceResolver.ResolveType<TCommandHandler>());
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
    }
}
