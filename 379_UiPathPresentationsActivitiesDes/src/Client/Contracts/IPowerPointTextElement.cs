/*
 * A selected text element: its text plus the start and length of the selected character span.
 */
namespace UiPath.Presentations.Activities.Design.Client.Contracts
{
	public interface IPowerPointTextElement : IPowerPointElement
	{
		string Text { get; }
		int SelectionStart { get; }
		int SelectionLength { get; }
	}
}
