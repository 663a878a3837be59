/*
 * Parameter model for a flow node, with nullable Thought, Reference and Type strings.
 */
namespace UiPath.LanguageModel.Workflow.Models;

internal interface IFlowNodeModel : ParameterModel
{
    string? Thought {
        get;
        set;
    }

    string? Reference {
        get;
        set;
    }

    string? Type {
        get;
        set;
    }
}
