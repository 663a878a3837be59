/*
 * Opens the expression editor dialog for a property grid value and writes the edited argument back
 * to the owning activity's model property. The owner activity comes from converting the property
 * entry. The current expression comes from a pluggable function that defaults to the property's
 * value. The argument's generic type and Description attribute also feed the dialog. Any exception
 * is traced and swallowed, so the call does not throw to its caller.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Diagnostics;
using UiPath.Shared.Activities.Design.Localization;
using UiPath.Shared.Activities.Design.Services;

namespace UiPath.Shared.Activities.Design.Controls.ExpressionEditor
{
    internal static class ExpressionEditorDialogExtensions
    {
        private static readonly ModelPropertyEntryToOwnerActivityConverter Converter = new ModelPropertyEntryToOwnerActivityConverter();
        private static readonly ModelItemService ModelItemService = new ModelItemService();
        /// <summary>
        /// The default lookup returns the named property's current value on the owner activity, or
        /// null when no such property is found.
        /// </summary>
        private static readonly Func<ModelItem, ModelProperty, ModelItem> s_getExpressionFunc =
            (ownerActivity, property) => ModelItemService.GetPropertyByName(ownerActivity, property.Name)?.Value;

        public static void ShowExpressionEditorDialog(this PropertyValue propertyValue,
            Func<ModelItem, ModelProperty, ModelItem> getExpressionFunc = null,
            bool useLocationExpression = false)
        {
            try
            {
                var _getExpressionFunc = getExpressionFunc ?? s_getExpressionFunc;
                var ownerActivity = Converter.Convert(propertyValue.ParentProperty, null, null, null) as ModelItem;
                var propertyName = propertyValue.ParentProperty.PropertyName;

                var modelProperty = ModelItemService.GetPropertyByName(ownerActivity, propertyName);
                var expression = _getExpressionFunc(ownerActivity, modelProperty);

                var expressionType = ModelItemService.GetGenericArgumentType(modelProperty);

                var hinText = ModelItemService.GetArgumentAttribute<DescriptionAttribute>(ownerActivity, propertyName).Description;

                var dialog = new ExpressionEditorDialog(ownerActivity, expression, expressionType, useLocationExpression, propertyName, hinText);
                dialog.Title = CoreSharedStrings.Instance.ExpressionDialogTitle;
                // The argument is written back only on OK and only if the property was found;
                // Cancel leaves the model untouched.
                if (dialog.ShowOkCancel() && modelProperty != null)
                {
                    modelProperty.SetValue(dialog.Argument);
                }
            }
            catch (Exception exception)
            {
                Trace.TraceError(exception.ToString());
            }
        }
    }
}
