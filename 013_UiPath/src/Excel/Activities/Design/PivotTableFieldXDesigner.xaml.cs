/*
 * Designer code-behind that loads its XAML and then fills the FieldRole selector with localized
 * entries for the PivotTableFieldType values.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.View;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using UiPath.Excel.Activities.Business;
using UiPath.Shared;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Converters;

namespace UiPath.Excel.Activities.Design
{
	public partial class PivotTableFieldXDesigner : ActivityDesigner
	{
		public PivotTableFieldXDesigner()
		{
			InitializeComponent();

			// Must run after InitializeComponent, because FieldRole is created by the XAML and
			// would be null earlier.
			var values = LocalizedEnum<PivotTableFieldType>.GetLocalizedValues();
			FieldRole.ItemsSource = values;
			// The list shows each item's Name, while SelectedValue yields its Value, keeping the
			// translated text out of the selected value.
			FieldRole.DisplayMemberPath = "Name";
			FieldRole.SelectedValuePath = "Value";
		}
	}
}
