/*
 * Immutable result of a web selection: an id, the selected item's node and the nodes that changed,
 * all fixed by the constructor.
 */
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
	internal class WebSelectResult
	{
		public string Id { get; }

		public IUiNodeX SelectedItemNode { get; }

		public IUiNodeX[] ChangedNodes { get; }

		public WebSelectResult(string id, IUiNodeX selectedItemNode, IUiNodeX[] changedNodes)
		{
			Id = id;
			SelectedItemNode = selectedItemNode;
			ChangedNodes = changedNodes;
		}
	}
}
