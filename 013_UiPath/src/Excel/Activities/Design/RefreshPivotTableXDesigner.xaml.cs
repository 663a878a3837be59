/*
 * Code-behind for a WPF activity designer whose layout lives wholly in XAML; the constructor only
 * loads that markup.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Toolbox;
using System.Activities.Presentation.View;
using System.Windows.Markup;
using UiPath.Shared;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Design
{
	public partial class RefreshPivotTableXDesigner : ActivityDesigner
	{
		public RefreshPivotTableXDesigner()
		{
			InitializeComponent();
		}
	}
}
