/*
 * Builds payloads that describe an activity to configure, and applies YAML configuration back to
 * an activity. The payload overloads differ in how the project is given: a project JSON path, or a
 * process name plus packages. Both overloads accept optional proposed out variables keyed by
 * string.
 */
using System.Activities;
using System.Activities.Presentation.ViewState;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

public interface IConfigureActivityService
{
    Task<ConfigureActivityPayload> CreateConfigureActivityPayload(ActivityBuilder activityBuilder, Activity activityToBeConfigured, string projectJsonPath,
       IDictionary<string, IList<ProposedOutVariable>> activitesWithProposedOutVars = null);

    Task<ConfigureActivityPayload> CreateConfigureActivityPayload(ActivityBuilder activityBuilder, Activity activityToBeConfigured, string processName,
       IEnumerable<string> packages, IDictionary<string, IList<ProposedOutVariable>> activitesWithProposedOutVars = null);

    /// <summary>
    /// The optional callback asynchronously maps a string to a dictionary of variable names and
    /// types.
    /// </summary>
    Task<ConfigureActivityResult> ConfigureActivity(Activity activity, string activityYaml, IDictionary<string, Type> inScopeVariablesAndArguments, IEnumerable<string> importedNamespaces,
        AutopilotExpressionLanguage expressionLanguage, Func<string, ValueTask<IDictionary<string, Type>>> discoverProposedOutVars = default);
}
