/*
 * Code-behind for a workflow designer built on the shared generic ParentActivityDesigner base,
 * typed by InvokeVBAArgumentX; it adds no logic of its own beyond loading its XAML.
 */
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Activities.Presentation.Toolbox;
using System.Activities.Presentation.View;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Markup;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Design;
using UiPath.Excel.Activities.Design.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Design;
using Button = System.Windows.Controls.Button;

namespace UiPath.Excel.Activities.Design
{
	public partial class InvokeVBAXDesigner : ParentActivityDesigner<InvokeVBAArgumentX>
	{
		/// <summary>
		/// The type argument is fixed by the class declaration, so the constructor takes no
		/// parameters and passes nothing to the base.
		/// </summary>
		public InvokeVBAXDesigner()
		{
			// Loads the XAML layout before any element declared there can be used.
			InitializeComponent();
		}
	}
}
