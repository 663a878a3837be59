/*
 * Designer for the insert-slide activity; after loading the layout, it applies InsertPositionType
 * enum descriptions to the InsertPositionType control.
 */
using System.Windows.Controls;
using UiPath.Activities.Contracts;
using UiPath.Core;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design;

public partial class PptDocumentInsertSlideDesigner
{
	public PptDocumentInsertSlideDesigner()
	{
		InitializeComponent();
		this.InsertPositionType.SetDescriptions<InsertPositionType>();
	}
}
