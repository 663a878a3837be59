/*
 * Code-behind for the multi-selection page. It only builds its XAML and is used as a page control.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    /// <summary>
    /// Interaction logic for MultiSelectionPage.xaml
    /// </summary>
    public partial class MultiSelectionPage : UserControl, IPageControl
    {
        public MultiSelectionPage()
        {
            InitializeComponent();
        }
    }
}
