/*
 * Designer code-behind for the font size modification; its constructor only loads the XAML layout,
 * and coverage tools skip the class.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.Activities.Contracts;
using UiPath.Core;

namespace UiPath.Presentations.Activities.Design;

[ExcludeFromCodeCoverage]
public partial class PptDocumentFontSizeModificationDesigner
{
	public PptDocumentFontSizeModificationDesigner()
	{
		InitializeComponent();
	}
}
