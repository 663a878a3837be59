/*
 * Bundles what a menu factory reads when it builds expression menus: the menu options, the
 * expression assistants with a top one, the model item expression context, workbook options, the
 * target property and a generic type.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IMenuFactoryContext
    {
        ExpressionEditorMenuOptions Options { get; }

        IEnumerable<ExpressionAssistant> ExpressionAssistants { get; }

        ExpressionAssistant TopAssistant { get; }

        ModelItemExpressionContext ExpressionContext { get; }

        BusinessWorkbookOptions WorkspaceOptions { get; }

        ModelProperty TargetProperty { get; }

        Type GenericType { get; }
    }
}
