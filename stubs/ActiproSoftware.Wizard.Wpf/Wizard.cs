// Stand-in for the wizard control: its pages are its items; the selected page is the one shown.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Wizard
{
    public class Wizard : System.Windows.Controls.Primitives.Selector
    {
        protected override bool IsItemItsOwnContainerOverride(object item) => item is WizardPage;

        protected override System.Windows.DependencyObject GetContainerForItemOverride() => new WizardPage();
    }

    /// <summary>A page of a wizard, known by its name.</summary>
    public class WizardPage : ContentControl
    {
    }
}
