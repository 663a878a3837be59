/*
 * Workflow instance extension that attaches the Excel activities controller and its scope
 * controller to each workflow, then initializes the controller once with the executor and workflow
 * runtimes. GetAdditionalExtensions registers ExcelActivitiesController.Instance unless
 * HasCustomExtensions is set. In that case it adds nothing, and SetInstance later looks the
 * controller up among the workflow's registered extensions. Runtimes come from the default
 * ServiceResolver, falling back to reading the workflow application's singleton extensions through
 * reflection.
 */
using System;
using System.Activities.Hosting;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts;
using UiPath.Platform;
using UiPath.Robot.Activities.Api;
using IWorkflowRuntime = UiPath.Activities.Contracts.IWorkflowRuntime;

namespace UiPath.Excel.Activities
{
    internal class ExcelActivitiesControllerInit : IWorkflowInstanceExtension
    {
        private IExcelActivitiesController _excelActivitiesController;
        /// <summary>
        /// Static, so the setting affects every instance of this extension in the process at once.
        /// </summary>
        public static bool HasCustomExtensions { get; set; }

        public IEnumerable<object> GetAdditionalExtensions()
        {
            if (HasCustomExtensions)
            {
                return Array.Empty<object>();
            }
            
            if (_excelActivitiesController == null)
            {
                _excelActivitiesController = ExcelActivitiesController.Instance;
            }
            
            return new object[] { _excelActivitiesController, _excelActivitiesController.GetScopeController() };
        }

        /// <summary>
        /// Returns silently when either runtime cannot be found, leaving the controller
        /// uninitialized. The IsInitialized check keeps a controller that is already initialized
        /// from being initialized again by a later workflow.
        /// </summary>
        public void SetInstance(WorkflowInstanceProxy instance)
        {
            IExecutorRuntime executorRuntime = ServiceResolver.Default.Resolve<IExecutorRuntime>()
                                               ?? ResolveWithReflection<IExecutorRuntime>(instance);
            
            var workflowRuntime = ServiceResolver.Default.Resolve<IWorkflowRuntime>()
                                  ?? ResolveWithReflection<IWorkflowRuntime>(instance);

            if (executorRuntime is null || workflowRuntime is null)
            {
                return;
            }
           
            if (_excelActivitiesController == null)
            {
                // Reached with a null field only when GetAdditionalExtensions did not run first or
                // returned early for custom extensions.
                _excelActivitiesController = ResolveService<IExcelActivitiesController>(instance);
            }

            if (!_excelActivitiesController.IsInitialized)
            {
                _excelActivitiesController.Initialize(executorRuntime, workflowRuntime, instance.Id);
            }
        }

        /// <summary>
        /// Reads the private _instance field of the proxy and the non-public SingletonExtensions
        /// list of its WorkflowApplication, then returns the first extension of type T. A missing
        /// member, an unexpected type or any exception yields default(T), which is null for
        /// reference types. Exceptions are traced rather than rethrown.
        /// </summary>
        private static T ResolveWithReflection<T>(WorkflowInstanceProxy instance)
        {
            try
            {
                var instanceField = instance.GetType().GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (instanceField != null)
                {
                    var workflowApp = instanceField.GetValue(instance) as System.Activities.WorkflowApplication;
                    if (workflowApp != null)
                    {
                        var singletonExtensionsProp = workflowApp.Extensions.GetType().GetProperty("SingletonExtensions", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                        if (singletonExtensionsProp != null)
                        {
                            var extensions = singletonExtensionsProp.GetValue(workflowApp.Extensions) as System.Collections.Generic.List<object>;
                            if (extensions != null)
                            {
                                return extensions.OfType<T>().FirstOrDefault();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceInformation("Failed to resolve extension of type " + typeof(T).Name + ", " + ex);
            }
            return default;
        }

        /// <summary>
        /// Resolves only through reflection and only when custom extensions are in use. Otherwise
        /// it throws InvalidOperationException naming the type, because the controller should then
        /// have come from GetAdditionalExtensions.
        /// </summary>
        private static T ResolveService<T>(WorkflowInstanceProxy instance)
            where T : class
        {
            var contract = default(T);
            if (HasCustomExtensions)
            {
                contract = ResolveWithReflection<T>(instance);
            }
            else
            {
                throw new InvalidOperationException(typeof(T).Name + " extension not registered");
            }
            return contract;
        }
       
    }
}
