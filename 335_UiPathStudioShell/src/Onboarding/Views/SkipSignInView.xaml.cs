/*
 * Code-behind for a wizard page that only loads its XAML layout and acts as an IPageControl.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for SkipSignInView.xaml
    /// </summary>
    public partial class SkipSignInView : System.Windows.Controls.UserControl, IPageControl
    {
        public SkipSignInView()
        {
            InitializeComponent();
        }
    }
}
