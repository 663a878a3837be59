using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Expressions;
using System.Activities.Presentation.Model;
using System.ComponentModel;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor
{
    /// <summary>
    /// Wraps the designer's expression editor, through the expression text box helpers.
    /// </summary>
    public class ExpressionEditorWrapper : IExpressionEditorWrapper
    {
        private readonly ExpressionActivityEditor _editor;
        private readonly IExpressionTextBoxUtilsWrapper _utils;

        public ExpressionEditorWrapper(ExpressionActivityEditor editor, IExpressionTextBoxUtilsWrapper utils)
        {
            _editor = editor;
            _utils = utils;
        }

        public bool IsReadOnly => _editor?.IsReadOnly ?? true;

        public ModelProperty GetUnderlyingProperty() => _editor == null ? null : _utils.GetBindedProperty(_editor);

        public EditingContext GetContext() => _editor?.OwnerActivity?.GetEditingContext();

        public bool TryGetValue(out string value)
        {
            value = null;
            switch (_editor?.Expression?.GetCurrentValue())
            {
                case ITextExpression textExpression:
                    value = textExpression.ExpressionText;
                    break;
                case Activity activity when activity.GetType().IsGenericType && activity.GetType().GetGenericTypeDefinition() == typeof(Literal<>):
                    value = activity.GetType().GetProperty(nameof(Literal<object>.Value))?.GetValue(activity)?.ToString();
                    break;
            }

            return value != null;
        }

        public bool TryGetDisplayName(out string displayName)
        {
            displayName = (GetUnderlyingProperty()?.Attributes[typeof(DisplayNameAttribute)] as DisplayNameAttribute)?.DisplayName;
            return !string.IsNullOrEmpty(displayName);
        }

        public void OpenAdvancedEditor()
        {
            if (_editor != null)
            {
                _utils.OpenAdvancedEditor(_editor);
            }
        }

        public void OpenCreateVariable()
        {
            if (_editor != null)
            {
                _utils.OpenCreateVariable(_editor);
            }
        }

        public bool IsEditing => ExpressionTextBoxUtils.IsInEditMode(ExpressionTextBoxUtils.GetParentETB(_editor));

        public void Reset()
        {
            if (_editor != null)
            {
                _utils.Reset(_editor);
            }
        }

        public void Clear() => GetUnderlyingProperty()?.ClearValue();

        public void SetExpression(string expressionText) => GetUnderlyingProperty().SetValueFromString(expressionText);

        public void SetActivityWithResult(ActivityWithResult activity)
        {
            var property = GetUnderlyingProperty();
            if (property == null)
            {
                return;
            }

            if (!property.TryGetArgumentInnerType(out var innerType))
            {
                property.SetValue(activity);
                return;
            }

            var propertyType = property.PropertyType;
            var direction = typeof(OutArgument).IsAssignableFrom(propertyType) ? ArgumentDirection.Out
                : typeof(InOutArgument).IsAssignableFrom(propertyType) ? ArgumentDirection.InOut
                : ArgumentDirection.In;
            var argument = Argument.Create(innerType, direction);
            argument.Expression = activity;
            property.SetValue(argument);
        }
    }
}
