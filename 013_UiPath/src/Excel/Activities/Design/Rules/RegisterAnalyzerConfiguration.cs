/*
 * Adds the empty Excel card rule to Studio's workflow analyzer. A null API or a null analyzer
 * service makes Initialize a no-op, and the API is also passed on as the feature source the rule
 * is built with.
 */
using UiPath.Api;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Excel.Activities.Design.Rules
{
    internal static class RegisterAnalyzerConfiguration
    {
        public static void Initialize(IWorkflowDesignApi workflowDesignApi)
        {
            Initialize(workflowDesignApi?.WorkflowAnalyzerConfigService, workflowDesignApi);
        }

        private static void Initialize(IAnalyzerConfigurationService workflowAnalyzerConfigService, IHasFeature hasFeature)
        {
            workflowAnalyzerConfigService?.AddRule<IActivityModel>(EmptyExcelCardRule.Get(hasFeature));
        }
    }
}
