/*
 * Designer for the z-order modification; after loading the layout, it applies ZOrderChangeType
 * descriptions to the ActionType control, and coverage tools skip the class.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design;

[ExcludeFromCodeCoverage]
public partial class PptDocumentZOrderModificationDesigner
{
	public PptDocumentZOrderModificationDesigner()
	{
		InitializeComponent();
		this.ActionType.SetDescriptions<ZOrderChangeType>();
	}
}
