using System.Runtime.CompilerServices;

// The workflow plug-in's automation satellite (part 064) inspects the plug-in's internal view models
// (data manager, toolbox).
[assembly: InternalsVisibleTo("UiPath.Automation.Plugin.Workflow.Satellite")]
