/*
 * Abstract base for composer view models that stores the expression service and popup button view
 * model and, once at construction, captures the variables in scope at the edited property's
 * parent. Subclasses supply the current text with placeholders and may set a hint.
 */
using System;
using System.Collections.Generic;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Editors;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public abstract class BaseComposerViewModel : BaseExpressionToolWindowViewModel
    {
        protected BaseComposerViewModel(
            IExpressionEditorWrapper editorWrapper,
            IExpressionService expressionService,
            BaseComposerPopupButtonViewModel popupButtonViewModel) : base()
        {
            ExpressionService = expressionService;
            PopupButtonViewModel = popupButtonViewModel;
            // The returned property's Parent is dereferenced here, so the wrapper must already be
            // bound to a property when this constructor runs.
            var underlyingProperty = editorWrapper.GetUnderlyingProperty();
            VariableContext = ModelItemHelper.GetInScopeVariableContext(underlyingProperty.Parent);
        }

        public IExpressionService ExpressionService { get; }

        /// <summary>
        /// Filled once in the constructor and not refreshed afterwards, so variables added later do
        /// not appear here.
        /// </summary>
        public IReadOnlyDictionary<string, Type> VariableContext { get; private set; }

        public BaseComposerPopupButtonViewModel PopupButtonViewModel { get; }

        public virtual bool HasHint
        {
            // Both null and empty hints count as no hint.
            get { return !string.IsNullOrEmpty(EditorHint); }
        }

        public virtual string EditorHint { get; protected set; }

        public abstract string CurrentTextWithPlaceholders { get; set; }
    }
}
