/*
 * Exposes the popup button's menu items, an Update call whose flag limits it to tool options, and
 * TryExecuteDefaultCommand, which returns a bool.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.DataManager;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface IExpressionPopupButtonViewModel
    {
        IEnumerable<NestedMenuItem> MenuItems { get; }

        void Update(bool toolOptionsOnly = false);

        bool TryExecuteDefaultCommand();
    }
}
