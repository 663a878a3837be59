/*
 * View model behind the expression popup button. On each Update it rebuilds its observable menu
 * from the options provider and the menu factory. It passes chosen actions through
 * IExpressionMenuItemCallbacks to the wrapped editor or the model property, and it can run a
 * default editor chosen by the property's type without opening the menu. Visibility is decided
 * once, at construction, from the property's default editor.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    using Studio.Contracts;
    using Studio.Contracts.Desktop;
    using Services;
    using Utilities;

    using UiPath.Studio.Plugin.Workflow.Extensions;

    public class ExpressionPopupButtonViewModel : BaseExpressionPopupViewModel, IExpressionMenuItemCallbacks
    {
        /// <summary>
        /// Backing store exposed through MenuItems; Update clears and refills it in place, so the
        /// same collection instance stays bound.
        /// </summary>
        private readonly ObservableCollection<NestedMenuItem> _menuItems = new ObservableCollection<NestedMenuItem>();

        // Map the object type to its default editor
        private readonly Dictionary<Type, string> _propertyTypeToDefaultMenuItemMap = new Dictionary<Type, string>
        {
            {typeof(string), KnownUIElements.TextComposerMenuItem},

            // All numeric types
            {typeof(int), KnownUIElements.NumericEditorMenuItem},
            {typeof(long), KnownUIElements.NumericEditorMenuItem},
            {typeof(float), KnownUIElements.NumericEditorMenuItem},
            {typeof(double), KnownUIElements.NumericEditorMenuItem},
            {typeof(decimal), KnownUIElements.NumericEditorMenuItem},

            {typeof(int?), KnownUIElements.NumericEditorMenuItem},
            {typeof(long?), KnownUIElements.NumericEditorMenuItem},
            {typeof(float?), KnownUIElements.NumericEditorMenuItem},
            {typeof(double?), KnownUIElements.NumericEditorMenuItem},
            {typeof(decimal?), KnownUIElements.NumericEditorMenuItem},

            // The ConditionBuilder
            {typeof(bool), KnownUIElements.ConditionBuilderMenuItem},

            // The timespan and date editors
            {typeof(TimeSpan), KnownUIElements.TimeSpanEditorMenuItem },
            {typeof(TimeSpan?), KnownUIElements.TimeSpanEditorMenuItem },
            {typeof(DateTime), KnownUIElements.DateTimeEditorMenuItem },
            {typeof(DateTime?), KnownUIElements.DateTimeEditorMenuItem},
        };

        // Dont show the popup button if the default editor for an enum type is applied
        private readonly string[] DisallowedEditorPrefixes = new string[]
        {
            "UiPath.Shared.Activities.Design.Editors.EnumPropertyEditor",
            "UiPath.Shared.Activities.Design.Editors.FlaggedEnumPropertyEditor",
            "UiPath.Obsolete.Activities.Design.Shared.Editors.EnumPropertyEditor",
            "UiPath.Obsolete.Activities.Design.Shared.Editors.FlaggedEnumPropertyEditor",
            "System.Activities.Presentation.DesignObjectWrapperDynamicPropertyEditor"
        };

        public override IEnumerable<NestedMenuItem> MenuItems => _menuItems;

        public ExpressionPopupButtonViewModel(IExpressionMenuProvider menuOptionsFactory, IExpressionPopupButtonOptions optionsProvider,
            IExpressionEditorWrapper editor)
            : base(menuOptionsFactory, optionsProvider, editor)
        {
            // Computed only here, so later changes to the property's editor do not update
            // IsVisible.
            SetVisibility();
        }
        
        #region Editor actions

        public void ClearValue()
        {
            _underlyingEditor.Clear();
        }

        public void ExpressionAction(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression)
        {
            // Literal actions store the text as a literal on the model property; every other
            // action type goes through the editor as an expression.
            if (actionType == ExpressionActionType.Literal)
            {
                _underlyingModelProperty.SetAsLiteral(expressionText);
            }
            else
            {
                _underlyingEditor.SetExpression(expressionText);
            }
        }

        public void ActivityWithResultAction(ActivityWithResult activity)
        {
            _underlyingEditor.SetActivityWithResult(activity);
        }

        #endregion

        /// <summary>
        /// Gets the context menu equivalent of the linked text editor popup button.
        /// </summary>
        public NestedMenuItem GetInlineOption() 
        {
            var inlineChoice = _optionsProvider.GetPropertySpecificOptions(_underlyingModelProperty);
            // Only properties whose options are InlineOptionOnly get a context menu entry, which
            // is the first item the factory builds; otherwise the result is null.
            if (inlineChoice.InlineOptionOnly)
            {
                return _menuOptionsFactory.GetMenuItems(inlineChoice, _underlyingEditor, this).FirstOrDefault();
            }

            return null;
        }
        
        public override void Update(bool toolOptionsOnly = false) 
        {
            // An editor still in edit mode is reset before the menu is rebuilt.
            if (_underlyingEditor.IsEditing)
            {
                _underlyingEditor.Reset();
            }
            _menuItems.Clear();
            var menuOptions = _optionsProvider.GetPropertySpecificOptions(_underlyingModelProperty);

            // Restricts the fetched options to tool items; TryExecuteDefaultCommand relies on this
            // to find the default editor item.
            if (toolOptionsOnly)
            {
                menuOptions.ShowToolItemsOnly = true;
            }
                       
            var menu = _menuOptionsFactory.GetMenuItems(menuOptions, _underlyingEditor, this);
            foreach (var item in menu)
            {
                _menuItems.Add(item);
            }
        }

        /// <summary>
        /// Returns true only if the property's inner argument type has a default editor key and
        /// that item is among the tool items. For example, an argument of int? maps to
        /// NumericEditorMenuItem, Update(true) rebuilds the menu, and the first item with that Key
        /// runs its command. A type not in the map, such as object, returns false without touching
        /// the menu.
        /// </summary>
        public override bool TryExecuteDefaultCommand()
        {
            if (!_underlyingModelProperty.TryGetArgumentInnerType(out var propType))
            {
                return false;
            }

            if (!_propertyTypeToDefaultMenuItemMap.ContainsKey(propType))
            {
                return false;
            }

            var menuItemKey = _propertyTypeToDefaultMenuItemMap[propType];
            // This leaves MenuItems holding tool items only until the next full Update.
            Update(true);

            var defaultItem = MenuItems.FirstOrDefault(m => m.Key == menuItemKey);

            if (defaultItem == null)
            {
                return false;
            }

            defaultItem.Command.Execute();

            return true;
        }

        /// <summary>
        /// Sets visibility for the popup button control.
        /// </summary>
        private void SetVisibility()
        {
            // The button is hidden when IsDefaultEditorForPropertyInList reports a hit for
            // DisallowedEditorPrefixes.
            var isVisibilityHidden = _underlyingModelProperty.IsDefaultEditorForPropertyInList(DisallowedEditorPrefixes);
            IsVisible = !isVisibilityHidden;
        }
    }
}
