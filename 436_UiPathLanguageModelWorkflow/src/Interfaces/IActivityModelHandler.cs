using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>
/// Chain-of-responsibility link that may replace the resolved type and pass it on.
/// </summary>
internal interface IActivityModelHandler
{
	IActivityModelHandler NextHandler { set; }
	void Handle(ActivityModel model, WorkflowGeneratorContext context, ref Type result) =>
		throw new NotSupportedException($"{GetType().Name} is a link of the deserializer's chain.");

	/// <summary>
	/// The deserializer's form of the link: it reports the inferred type through the result holder.
	/// </summary>
	Task Handle(ActivityModel model, WorkflowDeserializerContext context, TypeInferrerResult result) =>
		throw new NotSupportedException($"{GetType().Name} is a link of the workflow generator's chain.");
}
