/*
 * Tree node for an object browser element. At construction it picks a tooltip; after that it shows
 * a hand cursor only while dragging is allowed, and it dims its name and icon unless some content
 * item matches the project language. Drops are limited to dragged items whose type is an allowed
 * child of this node's type and that are not its ancestors. Executing a leaf element opens the
 * edit dialog through the dialog service.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;

using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
	public class ElementViewModel : ObjectNodeViewModel, IElementViewModel
	{
		private readonly IObjectBrowserDialogService _objectBrowserDialogService;
		/// <summary>
		/// Delegate type for creating an instance from a parent and a model only; the services and
		/// dialog service are not part of its signature.
		/// </summary>
		public delegate ElementViewModel Factory(TreeNodeViewModel<INodeModel> parent, INodeModel model);

		public ElementViewModel(TreeNodeViewModel<INodeModel> parent,
			INodeModel model,
			ObjectNodeViewModelServices services,
			IObjectBrowserDialogService objectBrowserDialogService)
			: base(parent, model, services)
		{
			_objectBrowserDialogService = objectBrowserDialogService;

			// Tooltip precedence is the model's own description first, then one text for nodes
			// from the machine source and another for every other source.
			if (ObjectNodeModel.Description != null)
			{
				Tooltip = ObjectNodeModel.Description;
			}
			else if (ObjectNodeModel.Source == services.BrowserService.GetMachineSource())
			{
				Tooltip = LocalizationResources.Resources.SnippetsDescriptors_UIElementTooltip;
			}
			else
			{
				Tooltip = LocalizationResources.Resources.ProjectUIDescriptors_UIElementTooltip;
			}
		}

		public override Cursor Cursor
		{
			get
			{
				// Re-read whenever the base class raises a change for Cursor, which it does on
				// every state service property change.
				return CanBeginDrag() ? Cursors.Hand : Cursors.Arrow;
			}
		}

		/// <summary>
		/// Reading this forces the lazy content query; a null collection and a collection with no
		/// language match both give false.
		/// </summary>
		public override bool ShowColoredIcon => _contentItems.Value?.Any(a => a.SameAsProjectLanguage) == true;

		/// <summary>
		/// Example: an element whose content has no item in the project language shows its name at
		/// 0.5 opacity.
		/// </summary>
		public override double DisplayNameOpacity => ShowColoredIcon ? 1 : 0.5;

		protected override string IconKey => TaxonomyUtils.GetIconForType(ObjectNodeModel.GetObjectModel()?.TaxonomyType);

		public override bool CanAcceptDrop(IDataObject draggedDataObject)
		{
			if (!base.CanAcceptDrop(draggedDataObject))
			{
				return false;
			}

			// Every dragged item must pass. An item with no type is rejected, and so is an item
			// that is, or contains, this node's parent, which stops a node being dropped into its
			// own descendant.
			return (draggedDataObject.GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[]).All(item =>
			   {
				   var type = item.ObjectNodeModel?.Type;

				   if (type == null || IsParent(item.ObjectNodeModel))
				   {
					   return false;
				   }

				   var allowedChilds = Utils.GetChildTypes(ObjectNodeModel.Type);
				   return !string.IsNullOrEmpty(type) && allowedChilds.Contains(type);
			   });
		}

		public override void Execute()
		{
			// Only a node without children opens the editor; a node with children does nothing
			// here.
			if (Children.Count == 0)
			{
				_objectBrowserDialogService.Edit(this);
			}
		}

		/// <summary>
		/// True when the model, or any node below it, has the reference that this node's ParentRef
		/// points to. The search is depth-first and stops at the first match; a null model gives
		/// false.
		/// </summary>
		private bool IsParent(IObjectNodeModel model)
		{
			if (model == null)
			{
				return false;
			}

			if (ObjectNodeModel.ParentRef == model.Reference)
			{
				return true;
			}

			var isParent = false;

			foreach (var child in model.GetAllChildren())
			{
				isParent |= IsParent(child);

				if (isParent)
				{
					break;
				}
			}

			return isParent;
		}
	}
}
