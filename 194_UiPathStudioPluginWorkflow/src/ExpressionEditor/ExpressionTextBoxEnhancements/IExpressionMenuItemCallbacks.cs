/*
 * Callbacks that menu items call to change the edited value: clear it, apply expression text of a
 * given type and action kind, or apply an activity with a result.
 */
using System;
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public interface IExpressionMenuItemCallbacks
    {
        void ClearValue();

        void ExpressionAction(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression);

        void ActivityWithResultAction(ActivityWithResult activity);
    }
}
