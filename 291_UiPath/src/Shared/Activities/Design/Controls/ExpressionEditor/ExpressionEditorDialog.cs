using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;

namespace UiPath.Shared.Activities.Design.Controls.ExpressionEditor
{
    /// <summary>
    /// The dialog in which one property's expression is edited: an expression box for the owner
    /// activity, whose OK gives the argument that holds the edited expression.
    /// </summary>
    internal class ExpressionEditorDialog : WorkflowElementDialog
    {
        private readonly ExpressionTextBox _expressionTextBox;
        private readonly Type _expressionType;
        private readonly bool _useLocationExpression;

        public ExpressionEditorDialog(ModelItem ownerActivity, ModelItem expression, Type expressionType,
            bool useLocationExpression, string propertyName, string hintText)
        {
            _expressionType = expressionType;
            _useLocationExpression = useLocationExpression;
            ModelItem = ownerActivity;
            Context = ownerActivity?.GetEditingContext();
            Title = propertyName;
            // An argument's own expression is what the box edits.
            var expressionActivity = expression?.Properties["Expression"]?.Value ?? expression;
            _expressionTextBox = new ExpressionTextBox
            {
                OwnerActivity = ownerActivity,
                Expression = expressionActivity,
                ExpressionType = expressionType,
                UseLocationExpression = useLocationExpression,
                HintText = hintText,
                AcceptsReturn = true,
                MinLines = 5
            };
            Content = _expressionTextBox;
        }

        /// <summary>
        /// The edited expression as an in argument (an out argument for a location expression), or
        /// null when the box is empty.
        /// </summary>
        public ModelItem Argument
        {
            get
            {
                if (!(_expressionTextBox.Expression?.GetCurrentValue() is ActivityWithResult activity) || _expressionType == null)
                {
                    return null;
                }

                var argument = System.Activities.Argument.Create(_expressionType, _useLocationExpression ? ArgumentDirection.Out : ArgumentDirection.In);
                argument.Expression = activity;
                return ModelFactory.CreateItem(Context, argument);
            }
        }

        public new bool ShowOkCancel() => base.ShowOkCancel();
    }
}
