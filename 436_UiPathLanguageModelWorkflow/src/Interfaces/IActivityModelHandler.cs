using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>
/// Chain-of-responsibility link that may replace the resolved type and pass it on.
/// </summary>
internal interface IActivityModelHandler
{
	IActivityModelHandler NextHandler { set; }
	void Handle(ActivityModel model, WorkflowGeneratorContext context, ref Type result);
}
