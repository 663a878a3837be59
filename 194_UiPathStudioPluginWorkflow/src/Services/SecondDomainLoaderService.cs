/*
 * Loads activity, expression and analyzer assemblies from an assembly container, running part of
 * the work on thread-pool tasks. The constructor resolves the analyzer-assembly and expression
 * services at once and registers one preview provider, while the workflow analyzer service is
 * created only during loading. LoadFromContainerAsync starts activity loading, and a second task
 * waits for activity registration before running every registered service loader and the workflow
 * analyzer. The returned awaitable completes with true once both tasks finish.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class SecondDomainLoaderService : MarshalByRefServiceBase, ISecondDomainLoaderService, IServiceLoaderRegistry
    {
        private readonly Func<IWorkflowAnalyzerService> _workflowAnalyzerServiceFactory;
        private readonly IActivityLoaderService _activityLoaderService;
        private readonly IAnalyzerAssemblyLoaderService _analyzerAssemblyLoaderService;
        private readonly IExpressionService _optionalExpressionService;
        /// <summary>
        /// A set, so registering the same loader instance twice still runs it once per load.
        /// </summary>
        private readonly HashSet<IActivitiesServiceLoader> _serviceLoaders = new HashSet<IActivitiesServiceLoader>();

        public SecondDomainLoaderService(
            Func<IWorkflowAnalyzerService> workflowAnalyzerServiceFactory,
            IActivityLoaderService activityLoaderService,
            Func<IAnalyzerAssemblyLoaderService> analyzerAssemblyLoaderServiceFactory,
            Func<IExpressionService> optionalExpressionServiceFactory,
            Func<IConditionTokenizer> tokenizerFactory,
            Func<IArithmeticTokenizer> arithmeticTokenizerFactory)
        {
            _workflowAnalyzerServiceFactory = workflowAnalyzerServiceFactory;
            _activityLoaderService = activityLoaderService;
            _analyzerAssemblyLoaderService = analyzerAssemblyLoaderServiceFactory();
            _optionalExpressionService = optionalExpressionServiceFactory();

            // The expression service is optional: when its factory returns null, no preview
            // providers are registered here or during loading, and the tokenizer factories are
            // never called.
            _optionalExpressionService?.RegisterCustomProvider(typeof(ExpressionPreviewProvider), new BinaryExpressionBuilderPreviewProvider(_optionalExpressionService, tokenizerFactory(), arithmeticTokenizerFactory(), new InlinePreviewService(_optionalExpressionService)));
        }

        public void RegisterServiceLoader(IActivitiesServiceLoader service)
        {
            this._serviceLoaders.Add(service);
        }

        public AppDomainAwaitable<bool> LoadFromContainerAsync(IAssemblyContainer assemblyContainer)
        {
            _optionalExpressionService?.LoadProviders(assemblyContainer);
            _optionalExpressionService?.RegisterCustomProvider(typeof(ExpressionPreviewProvider), new TimeAndDatePreviewProvider());
            _optionalExpressionService?.RegisterCustomProvider(typeof(ExpressionPreviewProvider), new GeneralExpressionBeautifierPreviewProvider());
            // Activity loading starts on the thread pool while analyzer assemblies load
            // synchronously on the calling thread.
            var activityLoadTask = Task.Run(() => _activityLoaderService.LoadActivitiesAsync());
            _analyzerAssemblyLoaderService?.LoadAssemblies(assemblyContainer);

            var analyzerLoadTask = Task.Run(async () =>
            {
                // Service loaders and the workflow analyzer run only after activity registration
                // has been awaited.
                await _activityLoaderService.WaitRegistrationAsync();
                foreach (var serviceLoader in _serviceLoaders)
                {
                    serviceLoader.Load(assemblyContainer);
                }
                // A null analyzer service from the factory skips analyzer loading for this
                // container.
                _workflowAnalyzerServiceFactory()?.LoadAssemblies(assemblyContainer);
            });

            return new AppDomainAwaitable<bool>(async ct =>
            {
                // An exception from either task surfaces through Task.WhenAll when the awaitable
                // is awaited.
                await Task.WhenAll(activityLoadTask, analyzerLoadTask);
                return true;
            });
        }
    }
}
