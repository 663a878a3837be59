/*
 * Describes one designer menu entry: its label, command and optional icon, plus a settable
 * behavior and an optional insertion position.
 */
using System.Windows.Input;
using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.DesignerMenu.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling.DesignerMenu.Models
{
    public sealed class MenuItemDescription : ControlDescription
    {
        /// <summary>
        /// Label and IconBrush are set on the inherited ControlDescription; Command is fixed here,
        /// while Behavior and InsertionIndex are assigned afterwards.
        /// </summary>
        public MenuItemDescription(string label, ICommand command, DrawingBrush icon = null)
        {
            Label = label;
            Command = command;
            IconBrush = icon;
        }

        public IMenuItemBehavior Behavior { get; set; }
        public ICommand Command { get; }
        public int? InsertionIndex { get; set; }
    }
}
