/*
 * A user control that MEF can build with a StudioProductViewModel, which becomes the data context
 * its markup binds to.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WellaVan.UI.ViewModels;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for StudioUpgradeConfiguration.xaml
    /// </summary>
    public partial class StudioUpgradeConfiguration : UserControl
    {
        public StudioUpgradeConfiguration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so the markup is loaded before DataContext is
        /// assigned.
        /// </summary>
        [ImportingConstructor]
        public StudioUpgradeConfiguration(StudioProductViewModel productVM) : this()
        {
            this.DataContext = productVM;
        }
    }
}
