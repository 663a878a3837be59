/*
 * A selected table element: its data plus the focused cell's row and column numbers.
 */
using System.Data;

namespace UiPath.Presentations.Activities.Design.Client.Contracts
{
	public interface IPowerPointTableElement : IPowerPointElement
	{
		int FocusedRowNumber { get; }
		int FocusedColumnNumber { get; }
		DataTable Table { get; }
	}
}
