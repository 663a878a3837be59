/*
 * Designer for the format-slide-content activity, where the user adds modifications from a combo
 * box. The constructor applies PptDocumentSlideContentModificationType descriptions to that combo
 * and subscribes to its selection changes. Choosing ZOrder, FontSize or ChangeShapeName appends a
 * new matching modification activity as a child.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Shared.Activities.Design.Localization;

namespace UiPath.Presentations.Activities.Design;

[ExcludeFromCodeCoverage]
public partial class PptDocumentFormatSlideContentDesigner
{
	public PptDocumentFormatSlideContentDesigner()
	{
		InitializeComponent();
		AddModificationButton.ContentComboBox.SetDescriptions<PptDocumentSlideContentModificationType>();
		AddModificationButton.ContentComboBox.SelectionChanged += ModificationOnSelectionChanged;
	}

	private void ModificationOnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
	{
		var selectedValue = AddModificationButton.ContentComboBox.SelectedValue;
		// A cleared selection, or a value that is not this enum, adds nothing.
		if (selectedValue is not PptDocumentSlideContentModificationType modificationType)
		{
			return;
		}

			// Enum values without a case here are ignored.
			switch (modificationType)
			{
				case PptDocumentSlideContentModificationType.ZOrder:
					AddChildActivity(new ShapeZOrderSlideContentModification());
					break;
				case PptDocumentSlideContentModificationType.FontSize:
					AddChildActivity(new ShapeFontSizeSlideContentModification());
					break;
				case PptDocumentSlideContentModificationType.ChangeShapeName:
					AddChildActivity(new ShapeChangeNameSlideContentModification());
					break;
			}
	}
}
