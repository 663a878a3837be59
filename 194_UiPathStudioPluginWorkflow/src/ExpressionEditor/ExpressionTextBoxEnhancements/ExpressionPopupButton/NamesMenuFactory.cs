/*
 * Name-assistant factory for two categories, Excel column-name selection and generic names. It
 * supplies menu icons and writes the chosen expression into the editor as a plain expression.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class NamesMenuFactory : LinkPropertyAssistantMenuFactory
    {
        private const string ExcelSelectColumnNameAssistantCategory = "Excel/Select/ColumnName";
        private const string GenericNameCategory = "Generic/Name";

        public NamesMenuFactory(IMenuFactoryServices factoryServices, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks, IMenuFactoryContext context)
            : base(factoryServices, editor, callbacks, context)
        {
        }

        /// <summary>
        /// The base icon wins. The Excel card icon is only a fallback for the Excel category, and
        /// any other assistant without a base icon gets null.
        /// </summary>
        protected override DrawingBrush GetDefaultIcon(ExpressionAssistant assistant)
        {
            var icon = base.GetDefaultIcon(assistant);
            if (icon != null)
            {
                return icon;
            }

            if (assistant?.Category == ExcelSelectColumnNameAssistantCategory)
            {
                return this.Services.IconsService.GetBrushFromKey("ExcelCardIcon");
            }

            return null;
        }

        /// <summary>
        /// These categories filter assistants during the ancestor walk and are checked again when a
        /// menu tag is built, where any other category throws.
        /// </summary>
        protected override IEnumerable<string> GetAssistantCategories()
        {
            yield return ExcelSelectColumnNameAssistantCategory;
            yield return GenericNameCategory;
        }

        /// <summary>
        /// variableName is ignored. A null expression string is sent as an empty string.
        /// </summary>
        protected override void ApplyExpression(string variableName, string expressionString, Type expressionType)
        {
            Callbacks.ExpressionAction(expressionString ?? "", expressionType, ExpressionActionType.Expression);
        }

    }
}
