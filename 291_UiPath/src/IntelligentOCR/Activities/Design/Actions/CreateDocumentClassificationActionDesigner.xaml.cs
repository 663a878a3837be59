/*
 * Code-behind for two designers, one for creating a document classification action and one for
 * waiting on it and resuming; each constructor only builds its XAML-defined content.
 */
using UiPath.IntelligentOCR.Activities.Actions;

namespace UiPath.IntelligentOCR.Activities.Design.Actions
{
	public partial class CreateDocumentClassificationActionDesigner
	{
		public CreateDocumentClassificationActionDesigner()
		{
			InitializeComponent();
		}
	}

	public partial class WaitForDocumentClassificationActionAndResumeDesigner
	{
		public WaitForDocumentClassificationActionAndResumeDesigner()
		{
			InitializeComponent();
		}
	}
}
