/*
 * Builds the menu entries that expression popup menus share: open in the advanced editor, clear
 * the value, and a placeholder for empty search results. Each entry takes its label from the
 * localized strings and wraps the editor or callback method in a command from the supplied
 * factory. Each one also looks up its icon brush by resource key.
 */
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    internal static class ExpressionEditorMenuOptionsHelper
    {
        public static NestedMenuItem GenerateOpenAdvancedMenuEditor(IExpressionEditorWrapper editor, ICommandFactory commandFactory, IResourceIconsService iconsService)
        {
            return new NestedMenuItem
            {
                Label = strings.OpenInAdvancedEditor,
                Command = commandFactory.CreateCommand(editor.OpenAdvancedEditor),
                IconBrush = iconsService.GetBrushFromKey("AdvancedEditorIcon")
            };
        }

        public static NestedMenuItem GenerateClearValueMenuEditor(IExpressionMenuItemCallbacks callbacks, ICommandFactory commandFactory, IResourceIconsService iconsService)
        {
            return new NestedMenuItem
            {
                Label = strings.ClearValue,
                Command = commandFactory.CreateCommand(callbacks.ClearValue),
                IconBrush = iconsService.GetBrushFromKey("ClearIcon")
            };
        }

        /// <summary>
        /// The placeholder has a null command and IsEnabled false, so it shows text but cannot be
        /// chosen. It also sets no icon.
        /// </summary>
        public static NestedMenuItem GenerateNoResultsMenuItem()
        {
            return new NestedMenuItem
            {
                Label = strings.ToolboxControl_NoResultsFound,
                Command = null,
                IsEnabled = false
            };
        }
    }
}
