/*
 * Supplies the extra controls that wrap an expression text box: a decorator button beside it and a
 * replacement preview view. GetEditorDecoratorFor works only for textual editors. It builds an
 * ExpressionPopupButtonViewModel from the menu-provider factory and a set of popup options. If the
 * view model reports an inline option, that option becomes the DataContext of an inline button;
 * otherwise a full popup button is returned. GetEnhancedEditorFor first resets the hint and clears
 * the tooltip on every editor. It then returns a preview view, backed by the expression service,
 * only for textual editors attached to an owner activity. Every other case returns null.
 */
using System;
using System.Activities.Presentation.Expressions;
using System.Resources;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessPreviewExpressionTextView;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.SimpleExpressionTextView;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.BusinessExpressionTextBox
{
    public class BusinessExpressionTextBoxComponentProvider : ICustomExpressionTextBoxComponentProvider
    {
        private readonly IExpressionPopupButtonOptions _popupOptions;
        private readonly IExpressionService _expressionService;
        private readonly Func<IExpressionPopupButtonOptions, IExpressionMenuProvider> _menuProviderFactory;
        private readonly string _defaultHintValue;

        public BusinessExpressionTextBoxComponentProvider(IExpressionPopupButtonOptions popupOptions, IExpressionService expressionService, Func<IExpressionPopupButtonOptions, IExpressionMenuProvider> menuProviderFactory )
        {
            _popupOptions = popupOptions;
            _expressionService = expressionService;
            _menuProviderFactory = menuProviderFactory;
            // The resource is looked up once, at construction, in the assembly that defines
            // ExpressionActivityEditor, using the "ExpressionDefaultText" key.
            _defaultHintValue = new ResourceManager("System.Activities.Presentation.SR", typeof(ExpressionActivityEditor).Assembly).GetString("ExpressionDefaultText");
        }

        public ExpressionEditorDecoratorControl GetEditorDecoratorFor(ExpressionActivityEditor nativeEditor)
        {
            if (nativeEditor is TextualExpressionEditor textualExpressionEditor)
            {
                IExpressionPopupButtonOptions popupButtonOptions = _popupOptions;
                // A DataContext that carries its own options replaces the injected defaults for
                // this editor only. ConditionViewModel is one such DataContext, so each condition
                // row can bring its own menu options.
                if (nativeEditor?.DataContext is IExpresionWithCustomOptionProvider provider)
                {
                    popupButtonOptions = provider.Provider;
                }
                var decoratorViewModel = new ExpressionPopupButtonViewModel(_menuProviderFactory(popupButtonOptions), popupButtonOptions, textualExpressionEditor.ToWrapper());
                // An inline option short-circuits the popup, so only one of the two button kinds
                // is ever created for an editor.
                if (decoratorViewModel.GetInlineOption() is var selectedOption && selectedOption != null)
                {
                    return new ExpressionInlineButton { DataContext = selectedOption };
                }
                return new ExpressionPopupButton.ExpressionPopupButton(decoratorViewModel);
            }

            return null;
        }

        public EnhancedExpressionEditorControl GetEnhancedEditorFor(ExpressionActivityEditor nativeEditor)
        {
            // The hint and tooltip are changed before the textual check, so editors that get no
            // enhanced view are still altered.
            ReplaceDefaultHint(nativeEditor);
            nativeEditor.ToolTip = null;
            if (nativeEditor is TextualExpressionEditor textualExpressionEditor && textualExpressionEditor.OwnerActivity != null)
            {
                return new SimpleExpressionTextView.SimpleExpressionTextView(new BusinessPreviewExpressionTextViewModel(textualExpressionEditor, _expressionService));
            }
            return null;
        }

        internal static void ReplaceDefaultHint(ExpressionActivityEditor nativeEditor)
        {
            // Read-only editors show the empty-hint text; editable ones show the prompt to choose
            // a value.
            nativeEditor.HintText = nativeEditor.IsReadOnly ? strings.EmptyHintText : strings.ChooseAValue;
        }
    }
}
