/*
 * Popup button view model for composer-style editing: menu items come from the menu factory with
 * property-specific options and this object as the callback sink. ExpressionAction delegates to
 * the subclass's ExpressionActionInternal, then raises ExpressionActionTriggered with the returned
 * text. A default command and activity assignment are unsupported and throw.
 */
using System;
using System.Collections.Generic;
using UiPath.Shared.Events;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public abstract class BaseComposerPopupButtonViewModel : BaseExpressionPopupViewModel, IExpressionMenuItemCallbacks
    {
        /// <summary>
        /// The returned string is what ExpressionActionTriggered subscribers receive.
        /// </summary>
        protected abstract string ExpressionActionInternal(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression);

        public event EventHandler<string> ExpressionActionTriggered;

        protected BaseComposerPopupButtonViewModel(IExpressionMenuProvider menuOptionsFactory, IExpressionPopupButtonOptions optionsProvider, IExpressionEditorWrapper editor)
            : base(menuOptionsFactory, optionsProvider, editor)
        {
        }

        /// <summary>
        /// Recomputed on each read, so every access fetches options and builds a fresh item list.
        /// </summary>
        public override IEnumerable<Studio.Contracts.Desktop.NestedMenuItem> MenuItems
        {
            get
            {
                var options = _optionsProvider.GetPropertySpecificOptions(_underlyingModelProperty);
                return _menuOptionsFactory.GetMenuItems(options, _underlyingEditor, this);
            }
        }

        //there is no default action when using the composer
        public override bool TryExecuteDefaultCommand()
        {
            // Callers must not invoke this for the composer; it always throws
            // NotSupportedException.
            throw new NotSupportedException();
        }

        public void ClearValue()
        {
            //nothing to clear
        }

        public void ExpressionAction(string expressionText, Type expressionType, ExpressionActionType actionType = ExpressionActionType.Expression)
        {
            var outPutExpression = ExpressionActionInternal(expressionText, expressionType, actionType);
            // Raised with the subclass's output rather than the incoming expressionText.
            ExpressionActionTriggered?.SafeInvoke(this, outPutExpression);
        }

        public void ActivityWithResultAction(System.Activities.ActivityWithResult activity)
        {
            // Only expression text can be applied through this view model; supplying an activity
            // always throws.
            throw new NotSupportedException($"Cannot set an {nameof(System.Activities.ActivityWithResult)} on a property using the {GetType().Name}");
        }
    }
}
