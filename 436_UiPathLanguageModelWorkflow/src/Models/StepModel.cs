/*
 * Models one workflow step as a ParameterModel, with a thought, display name, activity name, and
 * named parameters that start out empty.
 */
namespace UiPath.LanguageModel.Workflow.Models;

internal class StepModel : ParameterModel
{
    public string Thought { get; set; }

    public string DisplayName { get; set; }

    public string Activity { get; set; }

    public IDictionary<string, ParameterModel> Params { get; set; } = new Dictionary<string, ParameterModel>();
}
