/*
 * Code-behind that only loads its XAML layout through InitializeComponent; DesignerMetadata
 * assigns this designer to seven image activities.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Drawing.Imaging;
using System.Windows;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities.Design
{
	public partial class BaseImageDesigner
	{
		public BaseImageDesigner()
		{
			InitializeComponent();
		}
	}
}
