/*
 * Resource dictionary that puts the component provider under the "ComponentProvider" key before
 * loading its XAML, and exposes the business expression template by key.
 */
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.Resources {
  partial class BusinessTextBoxViewResources : ResourceDictionary, ITextBoxResources {

    const string ComponentProvider = "ComponentProvider";
    const string BusinessExpressionTextBoxViewTemplate = "BusinessExpressionTextBoxViewTemplate";

    public DataTemplate EditorViewDataTemplate { get { return this[BusinessExpressionTextBoxViewTemplate] as DataTemplate; } }

    public BusinessTextBoxViewResources ( ICustomExpressionTextBoxComponentProvider componentProvider ) {
      // Set before InitializeComponent so the key is already present when the XAML content loads.
      this[ComponentProvider] = componentProvider;

      InitializeComponent();
    }


  }
}
