using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// Names the variable that a scope card (an activity that opens a resource, such as a workbook)
/// exposes to the activities inside it.
/// </summary>
public interface IScopeAssistant
{
    /// <summary>The name a new card's variable starts from.</summary>
    string DefaultVariableName { get; }

    bool IsNameSet(ModelItem activity);

    string GetVariableName(ModelItem activity);

    void SetName(ModelItem activity, string name);
}
