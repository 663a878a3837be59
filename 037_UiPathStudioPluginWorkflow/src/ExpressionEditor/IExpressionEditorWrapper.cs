using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    /// <summary>
    /// One expression editor as the expression helpers (composers, builders, value editors) see it:
    /// the property it is bound to, its current expression text, its editing context, and its
    /// advanced editor and create-variable actions.
    /// </summary>
    public interface IExpressionEditorWrapper
    {
        bool IsReadOnly { get; }

        ModelProperty GetUnderlyingProperty();

        EditingContext GetContext();

        /// <summary>The text of the editor's expression; false when it holds none.</summary>
        bool TryGetValue(out string value);

        /// <summary>The display name of the property that the editor is bound to; false when it has none.</summary>
        bool TryGetDisplayName(out string displayName);

        void OpenAdvancedEditor();

        void OpenCreateVariable();
    }
}
