/*
 * Builds the decorator control shown beside a textual expression editor in regular mode. It picks
 * the popup options, taking them from the editor's data context when that context supplies them
 * and otherwise using the injected ones. It passes those options through the menu provider factory
 * into an ExpressionPopupButtonViewModel. The result is an inline button when the view model
 * offers an inline option, and a popup button otherwise.
 */
using System;
using System.Activities.Presentation.Expressions;
using System.Windows;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.RegularExpressionTextBox {
  public class RegularExpressionTextBoxComponentProvider : ICustomExpressionTextBoxComponentProvider {
    private readonly IExpressionPopupButtonOptions _popupOptions;
    private readonly Func<IExpressionPopupButtonOptions, IExpressionMenuProvider> _menuProviderFactory;

    public RegularExpressionTextBoxComponentProvider ( IExpressionPopupButtonOptions popupOptions, Func<IExpressionPopupButtonOptions, IExpressionMenuProvider> menuProviderFactory ) {
      _popupOptions = popupOptions;
      _menuProviderFactory = menuProviderFactory;
    }

    public EnhancedExpressionEditorControl GetEnhancedEditorFor ( ExpressionActivityEditor nativeEditor ) {
      // Regular mode keeps the native editor, so callers must only ask this provider for
      // decorators; this method throws on every call.
      throw new NotSupportedException("Regular mode should use the default editor");
    }
    public ExpressionEditorDecoratorControl GetEditorDecoratorFor ( ExpressionActivityEditor nativeEditor ) {
      var etb = nativeEditor as System.Activities.Presentation.Expressions.TextualExpressionEditor;
      if ( etb != null ) {
        var options = _popupOptions;
        // Options from the data context replace the injected ones, so the menu provider and the
        // view model get the same per-editor options.
        var c = nativeEditor?.DataContext as IExpresionWithCustomOptionProvider;
        if ( c != null ) {
          options = c.Provider;
        }

        var container = new ExpressionPopupButtonViewModel(_menuProviderFactory(options), options, ExpressionTextBoxUtils.ToWrapper(etb));

        var inlineOption = container.GetInlineOption();
        if ( inlineOption != null )
          return new ExpressionInlineButton() { DataContext = inlineOption };
        else
          return new ExpressionPopupButton.ExpressionPopupButton(container);
      }
      // Editors that are not textual get no decorator.
      return null;
    }
  }
}
