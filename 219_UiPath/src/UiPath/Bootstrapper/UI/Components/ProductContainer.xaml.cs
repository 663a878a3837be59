/*
 * A user control whose MEF importing constructor receives a product container view model and sets
 * it as the data context for the markup's bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using WellaVan.UI.ViewModels;

namespace UiPath.Bootstrapper.UI.Components
{
    /// <summary>
    /// Interaction logic for ProductContainer.xaml
    /// </summary>
    public partial class ProductContainer : UserControl
    {
        /// <summary>
        /// Used when built without composition; DataContext is not set here.
        /// </summary>
        public ProductContainer()
        {
            InitializeComponent();
        }

        [ImportingConstructor]
        public ProductContainer(ProductContainerViewModel productContainerVM) : this()
        {
            this.DataContext = productContainerVM;
        }
    }
}
