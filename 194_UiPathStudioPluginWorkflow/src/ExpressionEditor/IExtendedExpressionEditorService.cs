using System.Activities.Presentation.View;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor;

/// <summary>
/// An expression editor service that gives access to the editor instance it created for its
/// expression text box.
/// </summary>
public interface IExtendedExpressionEditorService : IExpressionEditorService
{
    /// <summary>The instance last created by the service; null before the text box starts editing.</summary>
    ExpressionEditorInstance EditorInstance { get; }
}
