/*
 * Connects the unprotect-sheet designer to a ProtectSheetViewModel. The view model receives the
 * designer's ModelItem on load and drops it on unload.
 */
using System.Windows;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design.Business.ViewModels;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    /// Interaction logic for UnprotectSheetXDesigner.xaml
    /// </summary>
    public partial class UnprotectSheetXDesigner
    {
        /// <summary>
        /// Created once per designer with the activity property names it is given.
        /// </summary>
        public ProtectSheetViewModel ViewModel { get; } = new ProtectSheetViewModel("Password", "IsPasswordHidden");

        public UnprotectSheetXDesigner()
        {
            Loaded += UnprotectSheetXDesigner_Loaded;
            Unloaded += UnprotectSheetXDesigner_Unloaded;
            InitializeComponent();
        }

        /// <summary>
        /// Clears the view model's item and detaches both handlers, so they run for only one load
        /// and unload of this instance.
        /// </summary>
        private void UnprotectSheetXDesigner_Unloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ModelItem = null;
            Loaded -= UnprotectSheetXDesigner_Loaded;
            Unloaded -= UnprotectSheetXDesigner_Unloaded;
        }

        private void UnprotectSheetXDesigner_Loaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ModelItem = ModelItem;
        }
    }
}
