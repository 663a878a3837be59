/*
 * A tenant-selection page control that only builds its XAML.
 */
using System.Windows.Controls;

namespace UiPath.Studio.Shell.Onboarding.Views
{
    public partial class SelectTenantView : UserControl, IPageControl
    {
        public SelectTenantView()
        {
            InitializeComponent();
        }
    }
}
