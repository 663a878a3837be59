/*
 * Designer code-behind for the shape rename modification; its constructor only loads the XAML
 * layout, and coverage tools skip the class.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Presentations.Activities.Design;

[ExcludeFromCodeCoverage]
public partial class PptDocumentChangeNameModificationDesigner
{
	public PptDocumentChangeNameModificationDesigner()
	{
		InitializeComponent();
	}
}
