// Stand-in for the shared library's accessible wizard: the wizard control (itself a stand-in), whose
// pages screen readers reach as they reach any selector's items.
using ActiproSoftware.Windows.Controls.Wizard;

namespace UiPath.UI.Shared.Wizards
{
    public class AccessibleWizard : Wizard
    {
    }
}
