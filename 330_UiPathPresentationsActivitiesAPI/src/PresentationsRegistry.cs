/*
 * Registers the presentations service with the coded-workflow service locator, and tells workflows
 * which namespaces to import and which short name maps to the service type.
 */
using UiPath.CodedWorkflows;
using UiPath.Presentations.Activities.API.Models;
using System.Collections.Generic;
using System.Activities;

// The robot finds the package's registry through this attribute.
[assembly: CodedWorkflowsServiceRegistry(typeof(UiPath.Presentations.Activities.API.PresentationsRegistry))]

namespace UiPath.Presentations.Activities.API
{
    internal class PresentationsRegistry : ICodedWorkflowsServiceRegistry
    {
        /// <summary>
        /// Each read of this property builds a new array, so callers never share one list.
        /// </summary>
        public IEnumerable<string> AutoImportedNamespaces => new[]
        {
            "System",
            "System.Collections.Generic",
            "System.Data",
            "UiPath.Presentations",
            "UiPath.Presentations.Activities",
            "UiPath.Presentations.Activities.API",
            "UiPath.Presentations.Activities.API.Models"
        };

        /// <summary>
        /// Workflows can reach the service under the name "powerpoint", which maps to
        /// IPresentationsService.
        /// </summary>
        public IDictionary<string, System.Type> AutoImportedTypes => new Dictionary<string,System.Type>()
        {
            {"powerpoint", typeof(IPresentationsService)},
        };

        public void Register(ICodedWorkflowsServiceLocator serviceLocator, ActivityContext initialActivityContext)
        {
            // Each request for IPresentationsService resolves to PresentationsService; the initial
            // activity context is not used here.
            serviceLocator.RegisterType<IPresentationsService, PresentationsService>();
        }
    }
}
