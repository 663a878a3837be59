/*
 * Builds a view model that refers to the step's Password and IsPasswordHidden properties by name.
 * It gives the view model the designer's model item on load. On unload it clears that item and
 * detaches both handlers.
 */
using System.Windows;
using UiPath.Excel.Activities.Design.Business.ViewModels;

namespace UiPath.Excel.Activities.Design.Business
{
	public partial class ProtectSheetXDesigner
	{
		public ProtectSheetViewModel ViewModel { get; }
		public ProtectSheetXDesigner()
		{
			ViewModel = new ProtectSheetViewModel("Password", "IsPasswordHidden");
			Loaded += ProtectSheetXDesigner_Loaded;
			Unloaded += ProtectSheetXDesigner_Unloaded;

			InitializeComponent();
		}

		private void ProtectSheetXDesigner_Unloaded(object sender, RoutedEventArgs e)
		{
			ViewModel.ModelItem = null;
			Loaded -= ProtectSheetXDesigner_Loaded;
			Unloaded -= ProtectSheetXDesigner_Unloaded;
		}

		private void ProtectSheetXDesigner_Loaded(object sender, RoutedEventArgs e) => ViewModel.ModelItem = ModelItem;
	}
}
