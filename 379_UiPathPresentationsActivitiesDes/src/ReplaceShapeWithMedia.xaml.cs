/*
 * Designer for replacing a shape with media; its constructor only loads the XAML layout.
 */
using UiPath.Activities.Contracts;
using UiPath.Core;

namespace UiPath.Presentations.Activities.Design;

public partial class ReplaceShapeWithMediaDesigner
{
	public ReplaceShapeWithMediaDesigner()
	{
		InitializeComponent();
	}
}
