/*
 * Code-behind for the first manual activation step. It only builds its XAML and is used as a page
 * control.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for ManualActivationStep1View.xaml
    /// </summary>
    public partial class ManualActivationStep1View : UserControl, IPageControl
    {
        public ManualActivationStep1View()
        {
            InitializeComponent();
        }
    }
}
