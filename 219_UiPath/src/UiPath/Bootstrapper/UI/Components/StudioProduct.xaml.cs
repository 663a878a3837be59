using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WellaVan.UI.ViewModels;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for StudioProduct.xaml
    /// </summary>
    public partial class StudioProduct : UserControl
    {
        public StudioProduct()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF uses this constructor; it chains to the parameterless one so the XAML is built
        /// before the view model is set as DataContext.
        /// </summary>
        [ImportingConstructor]
        public StudioProduct(ProductViewModel productVM) : this()
        {
            this.DataContext = productVM;
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The link is opened by the shell instead of in-place navigation; any failure is
                // swallowed so a bad link never closes the setup.
                Process.Start(e.Uri.AbsoluteUri);
            }
            catch
            {
                // if any error happens while trying to navigate to the url, ignore the exception
            }
        }
    }
}
