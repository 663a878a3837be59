/*
 * Decides which entries the expression popup menu offers for a workflow property, based on the
 * property's type and its metadata. A null property, or one whose type does not derive from
 * Argument, gets default-constructed options. The metadata keys "ShowOnlyClear" and then
 * "ShowAssignToOptions" each return a fixed preset. Checking them in that order means
 * ShowOnlyClear wins when both are present. Otherwise the argument's direction and first generic
 * type argument choose the value editors, and "DropdownOptions" metadata can then switch some
 * entries back off. The workbook application service supplies one extra value type that is treated
 * like the open cases (object and similar).
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class BusinessExpressionPopupButtonOptions : IExpressionPopupButtonOptions
    {
        /// <summary>
        /// Supplies ExcelValueType, the one type that IsGenericType recognises.
        /// </summary>
        private readonly IWorkbookApplicationService _workbookApplicationService;

        public BusinessExpressionPopupButtonOptions(IWorkbookApplicationService workbookApplicationService)
        {
            _workbookApplicationService = workbookApplicationService;
        }

        public virtual ExpressionEditorMenuOptions GetPropertySpecificOptions(ModelProperty property)
        {
            // A null property or a null property type stops here, so the later steps never have to
            // check for null.
            if (property == null || property.PropertyType == null || !typeof(Argument).IsAssignableFrom(property.PropertyType))
            {
                return new ExpressionEditorMenuOptions();
            }

            // Metadata is a sequence of key/value pairs. Keys are matched exactly, and values
            // matter only for DropdownOptions entries.
            IEnumerable<(string Key, string Value)> propertyMetadata = MetadataInfoUtils.GetMetadata(property);

            // This early return also skips the DisableExternalTools check and the DropdownOptions
            // filtering.
            if (propertyMetadata.Any(kvp => kvp.Key == "ShowOnlyClear"))
            {
                return new ExpressionEditorMenuOptions
                {
                    ShowClear = true,
                    InlineOptionOnly = true
                };
            }

            if (MetadataInfoUtils.GetMetadata(property).Any(kvp => kvp.Key == "ShowAssignToOptions"))
            {
                return new ExpressionEditorMenuOptions
                {
                    ShowContextItems = true,
                    ShowAdvancedEditor = true,
                    ShowClear = true,
                    ShowCreateVariable = false,
                    ShowUseSavedValues = true,
                    ShowSaveForLater = true,
                    ShowCard = false,
                    ShowTools = false,
                    ShowToolItemsOnly = false,
                    ShowInjected = false,
                    ShowIterator = false,
                    ShowVariables = true
                };
            }

            // Every direction other than In collapses to Out, so an InOut argument is treated as
            // Out: no value editors, and save-for-later is on.
            var direction = WorkflowArgumentInfoExtensions.DirectionFromType(property.PropertyType) == ArgumentDirection.In ? ArgumentDirection.In : ArgumentDirection.Out;
            // An Argument type with no generic type arguments falls back to object. Traced:
            // InArgument<string> turns on only the text composer. InArgument<bool> turns on only
            // the condition builder. InArgument<object> turns on the text composer and the numeric
            // editor, and the condition builder stays off.
            var genericTypeArgument = property.PropertyType.GenericTypeArguments.FirstOrDefault() ?? typeof(object);
            var result = new ExpressionEditorMenuOptions
            {
                ShowContextItems = true,
                ShowAdvancedEditor = true,
                ShowClear = true,
                ShowTextComposer = direction == ArgumentDirection.In && (typeof(string) == genericTypeArgument || typeof(object) == genericTypeArgument || IsGenericType(genericTypeArgument)),
                ShowConditionBuilder = direction == ArgumentDirection.In && (typeof(bool) == genericTypeArgument || IsGenericType(genericTypeArgument)),
                ShowNumericEditor = direction == ArgumentDirection.In && (genericTypeArgument.IsNumeric() || genericTypeArgument == typeof(object) || IsGenericType(genericTypeArgument)),
                ShowDateTimePicker = direction == ArgumentDirection.In && typeof(DateTime) == genericTypeArgument,
                ShowTimeSpanPicker = direction == ArgumentDirection.In && typeof(TimeSpan) == genericTypeArgument,
                ShowColorPicker = direction == ArgumentDirection.In && typeof(System.Drawing.Color) == genericTypeArgument,

                // Save
                ShowUseSavedValues = true,
                ShowCreateVariable = false,
                ShowSaveForLater = direction == ArgumentDirection.Out,

                // Tools
                ShowExternalTools = !propertyMetadata.Any(kvp => kvp.Key == "DisableExternalTools"),
                ShowVariables = true,

                Location = ExpressionEditorMenuLocation.PropertyEditor
            };
            // The filtering runs last, so it sees the final values of the flags set above.
            UpdateCustomMetadataOptionsIfAny(propertyMetadata, result);
            return result;
        }

        /// <summary>
        /// Applies only when at least one DropdownOptions entry exists. Each of the seven listed
        /// flags stays true only if it was already true and its name appears among the values, so
        /// this step can turn entries off but never on. Example: a single value "ShowClear" keeps
        /// ShowClear and sets ShowUseSavedValues and ShowAdvancedEditor to false. Duplicate values
        /// collapse in the set, and flags not named here, such as ShowTextComposer, are left
        /// unchanged.
        /// </summary>
        private static void UpdateCustomMetadataOptionsIfAny(IEnumerable<(string Key, string Value)> propertyMetadata, ExpressionEditorMenuOptions result)
        {
            HashSet<string> dropdownOptions = propertyMetadata.Where(m => m.Key == "DropdownOptions").Select(m => m.Value).ToHashSet();
            if (dropdownOptions.Any())
            {
                result.ShowClear = result.ShowClear && dropdownOptions.Contains("ShowClear");
                result.ShowUseSavedValues = result.ShowUseSavedValues && dropdownOptions.Contains("ShowUseSavedValues");
                result.ShowIterator = result.ShowIterator && dropdownOptions.Contains("ShowIterator");
                result.ShowTools = result.ShowTools && dropdownOptions.Contains("ShowTools");
                result.ShowInjected = result.ShowInjected && dropdownOptions.Contains("ShowInjected");
                result.ShowCard = result.ShowCard && dropdownOptions.Contains("ShowCard");
                result.ShowAdvancedEditor = result.ShowAdvancedEditor && dropdownOptions.Contains("ShowAdvancedEditor");
            }
        }

        /// <summary>
        /// A null type returns false. Otherwise the result is true only when the type equals the
        /// service's ExcelValueType.
        /// </summary>
        private bool IsGenericType(Type type)
        {
            return type != null && type == _workbookApplicationService.ExcelValueType;
        }
    }
}
