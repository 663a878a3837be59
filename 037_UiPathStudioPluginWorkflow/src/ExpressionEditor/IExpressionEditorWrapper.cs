using System.Activities;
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

        /// <summary>Whether the user is typing in the editor (its text not committed yet).</summary>
        bool IsEditing { get; }

        /// <summary>Drops the text that is being typed, keeping the bound value.</summary>
        void Reset();

        /// <summary>Clears the bound property's value.</summary>
        void Clear();

        /// <summary>Sets the bound property to an expression of the text, in the workflow's language.</summary>
        void SetExpression(string expressionText);

        /// <summary>Sets the bound property to the activity (wrapped in an argument when the property is one).</summary>
        void SetActivityWithResult(ActivityWithResult activity);
    }
}
