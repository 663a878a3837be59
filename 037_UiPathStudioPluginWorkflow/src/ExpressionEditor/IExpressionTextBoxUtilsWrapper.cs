using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    /// <summary>
    /// The ExpressionTextBoxUtils class is internal and sealed from WF
    /// for testing purposes I created a wrapper
    /// </summary>
    public interface IExpressionTextBoxUtilsWrapper
    {
        /// <summary>
        /// Gets the model property that the expression editor is bound to.
        /// </summary>
        ModelProperty GetBindedProperty(ExpressionActivityEditor editor);

        void OpenAdvancedEditor(ExpressionActivityEditor editor);

        void OpenCreateVariable(ExpressionActivityEditor editor);

        void Reset(ExpressionActivityEditor editor);
    }
}
