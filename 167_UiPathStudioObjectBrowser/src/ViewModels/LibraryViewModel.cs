/*
 * Root node for a library. Beyond the base child types it accepts AppVersion objects, and it
 * copies App and AppVersion objects into its own source. An App dropped without children is copied
 * shallow, and its single AppVersion, if the source holds exactly one, is copied under the new
 * app. A lone version causes its parent app to be copied first, so the version lands under a fresh
 * app copy.
 */
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
	public class LibraryViewModel : ObjectNodeViewModel, ILibraryViewModel
	{
		public delegate LibraryViewModel Factory(INodeModel model);
		private readonly IObjectBrowserShellService _objectBrowserShellService;
		private readonly IObjectBrowserChildrenFactory _objectBrowserChildrenFactory;

		public LibraryViewModel(INodeModel model, IObjectBrowserShellService objectBrowserShellService, IObjectBrowserChildrenFactory objectBrowserChildrenFactory, ObjectNodeViewModelServices services)
			: base(null, model, services)
		{
			// Runs after the base constructor has set the model and publish service that this call
			// reads; it does not use the two fields assigned below.
			SetupPublishCommand();
			_objectBrowserShellService = objectBrowserShellService;
			_objectBrowserChildrenFactory = objectBrowserChildrenFactory;
		}

		/// <summary>
		/// A read-only source is shown with the dependency icon, a writable one with the
		/// descriptors icon.
		/// </summary>
		protected override string IconKey => IsSourceReadOnly ? "DependencyIcon" : "UIDescriptorsIcon";

		public override bool CanAcceptDrop(IDataObject draggedDataObject)
		{
			return false;
		}

		protected override bool CanAcceptChild(ObjectModel objectNode)
		{
			var type = objectNode.Type;
			// An AppVersion passes at once and skips the base type check and the ancestor id
			// check.
			return type == "AppVersion" || base.CanAcceptChild(objectNode);
		}

		public override async Task AcceptObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds)
		{
			// Any other type, or a null object, is ignored.
			switch (objectNode?.Type)
			{
				case "App":
					await AcceptAppObject(objectNode, source, copyChilds);
					break;
				case "AppVersion":
					await AcceptVersionObject(objectNode, source, copyChilds);
					break;
			}
		}

		private async Task AcceptAppObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds)
		{
			if (!copyChilds)
			{
				// The filter is deferred, so Count() and First() each enumerate it.
				var children = _objectBrowserShellService.GetObjects(source, objectNode)?.Where(c => c.Type == "AppVersion");
				var app = await CopyAppNode(objectNode, source);

				// Example: an app with two versions is copied alone; an app with one version gets
				// that version copied under the new app.
				if (children != null && children.Count() == 1)
				{
					await AcceptObjectInternal(children.First(), source, app, false);
				}
			}
			else
			{
				// With copyChilds the app and its subtree are copied under this library in a
				// single call.
				await AcceptObjectInternal(objectNode, source, ObjectNodeModel, copyChilds);
			}
		}

		private async Task AcceptVersionObject(ObjectModel versionNode, LibrarySourceModel source, bool copyChilds)
		{
			// The version's app is looked up in the source by the version's reference.
			var app = await _objectBrowserShellService.GetParent(source, versionNode.Reference);
			var newApp = await CopyAppNode(app, source);
			await AcceptObjectInternal(versionNode, source, newApp, copyChilds);
		}

		private async Task<ObjectNodeModel> CopyAppNode(ObjectModel appNode, LibrarySourceModel source)
		{
			// The app is copied shallow under this library and then wrapped as a node model whose
			// parent is this library's model, so it can act as the target for a version copy.
			var model = await AcceptObjectInternal(appNode, source, ObjectNodeModel, false);
			return new ObjectNodeModel(_objectBrowserChildrenFactory, model, ObjectNodeModel);
		}
	}
}
