/*
 * Builds the popup-button menu for a plain expression field. It offers no autocomplete
 * suggestions. GetMenuItems reads the property behind the editor once and returns nothing when
 * there is none. Otherwise it adds, in this order, an advanced-editor entry, a clear entry and a
 * create-variable entry, each gated by an options flag and by the editor's read-only state. When
 * none of them applies, a single "no results" item is returned, so a menu built from a real
 * property always has at least one item.
 */
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    internal class RegularExpressionMenuProvider : IExpressionMenuProvider
    {
        private readonly ICommandFactory _commandFactory;
        private readonly IResourceIconsService _iconsService;

        public RegularExpressionMenuProvider(ICommandFactory commandFactory, IResourceIconsService iconsService)
        {
            _commandFactory = commandFactory;
            _iconsService = iconsService;
        }

        /// <summary>
        /// Always returns an empty sequence, so this provider adds no autocomplete entries whatever
        /// variable or member is being typed.
        /// </summary>
        public IEnumerable<AutoCompleteOption> GetAutoCompleteOptions(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, string variableName, string memberName, string memberNameArgument)
        {
            return Enumerable.Empty<AutoCompleteOption>();
        }

        public IEnumerable<NestedMenuItem> GetMenuItems(ExpressionEditorMenuOptions options, IExpressionEditorWrapper editor, IExpressionMenuItemCallbacks callbacks)
        {
            var menuItems = new List<NestedMenuItem>();

            var wrappedProperty = editor.GetUnderlyingProperty();

            // With no backing property, IsSet cannot be checked, so an empty sequence is returned
            // here rather than the "no results" item.
            if (wrappedProperty == null)
            {
                return Enumerable.Empty<NestedMenuItem>();
            }

            if (options.ShowAdvancedEditor)
            {
                menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateOpenAdvancedMenuEditor(editor, _commandFactory, _iconsService));
            }

            if (options.ShowClear && !editor.IsReadOnly)
            {
                // Clear is offered when the property already holds a value, or when
                // InlineOptionOnly is on even though nothing is set yet.
                if (wrappedProperty.IsSet || options.InlineOptionOnly)
                {
                    menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateClearValueMenuEditor(callbacks, _commandFactory, _iconsService));
                }
            }

            // Create variable only applies to an unset, editable property, so a set property can
            // show Clear but never Create variable.
            if (options.ShowCreateVariable && !editor.IsReadOnly && !wrappedProperty.IsSet)
            {
                menuItems.Add(new NestedMenuItem()
                {
                    Label = strings.ExpressionEditor_CreateVariable_MenuItem, 
                    Command = _commandFactory.CreateCommand(() => editor.OpenCreateVariable()),
                    IconBrush = _iconsService.GetBrushFromKey("SaveForLaterIcon")
                });
            }

            // The fallback item keeps the popup from opening as an empty list.
            if (menuItems.Count == 0)
            {
                menuItems.Add(ExpressionEditorMenuOptionsHelper.GenerateNoResultsMenuItem());
            }

            return menuItems;
        }
    }
}
