/*
 * Builds ConditionViewModel rows whose operands are ModelItems wrapping ActivityForBinding
 * objects. Each operand is created in the editing context of the parent of the property being
 * edited and is attached under that parent. Operand text is stored as a VisualBasicValue<string>
 * inside an InArgument<string>. A null operand leaves the argument unset, which
 * ConditionParserService reads back as null. Every row receives the same custom popup options
 * given to the factory.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using Microsoft.VisualBasic.Activities;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ConditionBuilder
{
    public class ConditionViewModelFactory : IConditionViewModelFactory
    {
        private readonly IExpressionEditorWrapper _editor;
        private readonly IExpressionPopupButtonOptions _customProvider;

        public ConditionViewModelFactory(IExpressionEditorWrapper editor, IExpressionPopupButtonOptions customProvider)
        {
            _editor = editor;
            _customProvider = customProvider;
        }

        /// <summary>
        /// Creates a new model view
        /// </summary>
        /// <returns>A ConditionViewModel instance</returns>
        public ConditionViewModel Create()
        {
            var currentModelProperty = _editor.GetUnderlyingProperty();
            var left = CreateModel(currentModelProperty.Parent, null);
            var right = CreateModel(currentModelProperty.Parent, null);

            return new ConditionViewModel(left, right, Operator.EmptyString, _customProvider);
        }

        /// <summary>
        /// Creates a new model view based on the given expression
        /// </summary>
        /// <param name="left">String representation of the left member</param>
        /// <param name="right">String representation of the right member</param>
        /// <param name="op">Operator representation from the expression</param>
        /// <returns>A ConditionViewModel instance</returns>
        public ConditionViewModel Create(string left, string right, Operator op)
        {
            var currentModelProperty = _editor.GetUnderlyingProperty();
            var leftModel = CreateModel(currentModelProperty.Parent, left);

            // For operators that use only the left side, any parsed right text is discarded. A
            // right model is still created, but it is empty, so the row always has both operands.
            if (op.IsLeftOnly())
            {
                right = null;
            }
            
            var rightModel = CreateModel(currentModelProperty.Parent, right);

            return new ConditionViewModel(leftModel, rightModel, op, _customProvider);
        }

        private ModelItem CreateModel(ModelItem owner, string value)
        {
            var val = new ActivityForBinding();
            if (value != null)
            {
                // Operand text is always stored as a string-typed VB expression, whatever the text
                // contains.
                val.Argument = new InArgument<string>(new VisualBasicValue<string>(value));
            }

            var model =  ModelFactory.CreateItem(owner.GetEditingContext(), val);
            // Parenting the new item to the owner places it in the same model tree as the edited
            // activity.
            model.SetParent(owner);
            return model;
        }
    }
}
