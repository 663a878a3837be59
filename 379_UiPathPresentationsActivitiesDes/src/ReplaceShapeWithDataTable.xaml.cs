/*
 * Designer for replacing a shape with a data table; after loading the layout, its BehaviorComboBox
 * takes TableAppendMode descriptions.
 */
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design;

public partial class ReplaceShapeWithDataTableDesigner
{
	public ReplaceShapeWithDataTableDesigner()
	{
		InitializeComponent();
		this.BehaviorComboBox.SetDescriptions<TableAppendMode>();
	}
}
