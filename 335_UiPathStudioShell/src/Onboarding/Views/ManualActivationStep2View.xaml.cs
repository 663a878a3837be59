/*
 * Code-behind for the second manual activation step. It only builds its XAML and is used as a page
 * control.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for ManualActivationStep2View.xaml
    /// </summary>
    public partial class ManualActivationStep2View : UserControl, IPageControl
    {
        public ManualActivationStep2View()
        {
            InitializeComponent();
        }
    }
}
