/*
 * Parentless root node that groups libraries, shows a fixed icon and refuses every drop.
 */
using System.Windows;

using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
	public class LibraryCollectionViewModel : ObjectNodeViewModel
	{
		public delegate LibraryCollectionViewModel Factory(INodeModel model);

		public LibraryCollectionViewModel(INodeModel model, ObjectNodeViewModelServices services)
			: base(null, model, services)
		{
		}

		protected override string IconKey => "ProjectDependenciesNode";

		public override bool CanAcceptDrop(IDataObject draggedDataObject)
		{
			return false;
		}
	}
}
