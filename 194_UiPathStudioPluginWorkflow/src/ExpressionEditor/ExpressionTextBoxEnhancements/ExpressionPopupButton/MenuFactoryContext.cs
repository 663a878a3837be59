/*
 * Holds the state the menu factories share: options, assistants, expression context, workbook
 * options and the property being edited. ComputeTargetType derives from this state the type that
 * inserted expressions should produce.
 */
using System;
using System.Collections.Generic;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public class MenuFactoryContext : IMenuFactoryContext
    {
          public ExpressionEditorMenuOptions Options { get; set; }

          public IEnumerable<ExpressionAssistant> ExpressionAssistants { get; set; }

          public ExpressionAssistant TopAssistant { get; set; }

          public ModelItemExpressionContext ExpressionContext { get; set; }

          public BusinessWorkbookOptions WorkspaceOptions { get; set; }

          public ModelProperty TargetProperty { get; set; }

          // will be not null if TargetProperty is exp<Variable<tgeneric>>.
          public Type GenericType { get; set; }
    }

    public static class MenuFactoryContextExtensions
    {
        /// <summary>
        /// The target type is the type of CurrentProperty.PropertyType.
        /// In case of exp<Variable<T>> it returns T
        /// </summary>
        public static Type ComputeTargetType(this IMenuFactoryContext context)
        {
            // An options TargetTypeOverride takes precedence over the target property's argument
            // inner type. With neither available, the result is null.
            var targetType = context.Options?.TargetTypeOverride ?? context.TargetProperty?.GetArgumentInnerType();
            // GenericType replaces the result only when that result is exactly object, including
            // an override of object. For example, an object inner type with GenericType Int32
            // gives Int32.
            if (context.GenericType != null && targetType == typeof(object))
            {
                targetType = context.GenericType;
            }

            return targetType;
        }
    }


}
