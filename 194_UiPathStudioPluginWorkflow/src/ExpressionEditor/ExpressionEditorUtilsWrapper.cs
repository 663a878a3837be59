/*
 * ExpressionTextBoxUtilsWrapper implements IExpressionTextBoxUtilsWrapper by forwarding each call
 * to the static ExpressionTextBoxUtils helpers, giving callers an instance to hold instead of
 * calling the statics. ImportReference is a plain pair of assembly and namespace strings.
 */
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    public class ExpressionTextBoxUtilsWrapper : IExpressionTextBoxUtilsWrapper
    {
        public ModelProperty GetBindedProperty(ExpressionActivityEditor editor)
        {
            return ExpressionTextBoxEnhancements.ExpressionTextBoxUtils.GetBindedProperty(editor);
        }

        public void OpenAdvancedEditor(ExpressionActivityEditor editor)
        {
            // The advanced editor is opened on the parent ETB found from the editor, not on the
            // editor itself; that result is passed on without a check.
            var etb = ExpressionTextBoxEnhancements.ExpressionTextBoxUtils.GetParentETB(editor);
            ExpressionTextBoxEnhancements.ExpressionTextBoxUtils.OpenAdvancedEditor(etb);
        }

        public void OpenCreateVariable(ExpressionActivityEditor editor)
        {
            ExpressionTextBoxEnhancements.ExpressionTextBoxUtils.OpenCreateVariable(editor);
        }

        public void Reset(ExpressionActivityEditor editor)
        {
            ExpressionTextBoxEnhancements.ExpressionTextBoxUtils.Reset(editor);
        }
    }

    public class ImportReference
    {
        public string Assembly { get; set; }

        public string Namespace { get; set; }
    }
}
