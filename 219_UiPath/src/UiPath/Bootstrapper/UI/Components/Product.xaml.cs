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
    /// Interaction logic for Product.xaml
    /// </summary>
    public partial class Product : UserControl
    {
        public Product()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF builds the card through this constructor, so the XAML is loaded before the view
        /// model becomes the DataContext.
        /// </summary>
        [ImportingConstructor]
        public Product(ProductViewModel productVM) : this()
        {
            this.DataContext = productVM;
        }

        private void OnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The link opens in the default handler, and errors are ignored so a click cannot
                // bring down the wizard.
                Process.Start(e.Uri.AbsoluteUri);
            }
            catch
            {
                // if any error happens while trying to navigate to the url, ignore the exception
            }
        }
    }
}
