/*
 * A state-machine state with optional entry and exit activities and a flag marking it as final.
 */
namespace UiPath.LanguageModel.Workflow.Models;

public class StateModel : ParameterModel
{
    public string Thought { get; set; } = "Empty Thought";
    public string Reference { get; set; } = "Empty";
    public bool IsFinal { get; set; }
    public ActivityModel Entry { get; set; }
    public ActivityModel Exit { get; set; }
}
