/*
 * Code-behind for a WPF activity designer whose layout and bindings live wholly in its XAML; the
 * constructor does nothing beyond loading that markup.
 */
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using UiPath.Shared.Activities.Design.Converters;

namespace UiPath.Excel.Activities.Design
{
	public partial class ExportExcelToCsvXDesigner : ActivityDesigner
	{
		public ExportExcelToCsvXDesigner()
		{
			// Loads the XAML layout; elements named in the markup are null before this call.
			InitializeComponent();
		}
	}
}
