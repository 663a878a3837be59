/*
 * Base view model for object browser tree nodes, wrapping an object node model. Setting Model
 * refreshes the display name, icon and tooltip and resets the lazily loaded content list.
 * AcceptObject copies a single object model into this node's source. Drag and drop packs node data
 * into an IDataObject, which CanAcceptDrop validates; AcceptDrop then copies each dragged object
 * on a background task, deletes the originals of moves, and refreshes on the dispatcher. The class
 * also sets up publish and extract commands, and adds a source control badge to nodes from the
 * local source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using UiPath.Shared;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
	public class ObjectNodeViewModel : TreeNodeViewModel<INodeModel>, IObjectBrowserNodeViewModel
	{
		protected readonly IObjectBrowserShellService _browserService;
		protected readonly IObjectBrowserPublishService _objectBrowserPublishService;
		private readonly IApplicationStateService _stateService;
		protected readonly IDispatcherService _dispatcherService;
		protected readonly ObjectNodeViewModelServices _services;
		/// <summary>
		/// Holds the task started by the most recent AcceptDropInternal call; each drop replaces
		/// it.
		/// </summary>
		internal Task AcceptDropTask { get; private set; }
		/// <summary>
		/// Recreated on every Model assignment, so contents are fetched at most once per model, on
		/// first read.
		/// </summary>
		protected Lazy<IReadOnlyCollection<ContentModel>> _contentItems;
		public bool ExtractAllowed { get; set; } = true;

		public IObjectNodeModel ObjectNodeModel => Model as IObjectNodeModel;

		public ObjectNodeViewModel(TreeNodeViewModel<INodeModel> parent,
			INodeModel model, ObjectNodeViewModelServices services)
			: base(parent, default(INodeModel), (DrawingImage)null, services.ResourceIconsService)
		{
			Model = model;
			_browserService = services.BrowserService;
			_objectBrowserPublishService = services.ObjectBrowserPublishService;
			_stateService = services.StateService;
			_dispatcherService = services.DispatcherService;
			// A node without a source counts as writable.
			IsSourceReadOnly = ObjectNodeModel.Source?.ReadOnly ?? false;
			// The icon is computed again now that IsSourceReadOnly is known, because a subclass
			// icon key can depend on it and the Model setter ran before it was set.
			Icon = GetIcon(IconKey);

			services.StateService.PropertyChanged += StateService_PropertyChanged;
			_services = services;
		}

		private void StateService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any state property change is forwarded as a Cursor change, since the cursor depends
			// on whether edits are allowed.
			OnPropertyChanged(nameof(Cursor));
		}

		public override INodeModel Model
		{
			get => base.Model;
			set
			{
				base.Model = value;
				DisplayName = Model?.Name;
				Icon = GetIcon(IconKey);

				if (ObjectNodeModel?.Description != null)
				{
					Tooltip = ObjectNodeModel.Description;
				}

				// The lambda runs the content query on first access of Value, not here.
				_contentItems = new Lazy<IReadOnlyCollection<ContentModel>>(() => GetContentItems().ToList());
			}
		}

		public bool IsSourceReadOnly { get; set; }

		public virtual bool HasVersion => false;

		public bool HasBadges => Badges?.Any() == true;

		public bool CanBePublished => PublishPossible;

		public bool CanBeExtracted => ExtractAllowed && ExtractPossible;

		public bool PublishPossible { get; protected set; }

		public bool ExtractPossible { get; protected set; }

		public TaskCommand PublishCommand { get; protected set; }

		public TaskCommand ExtractLibraryCommand { get; protected set; }

		public bool HasParent => Parent != null;

		public virtual Cursor Cursor => Cursors.Arrow;

		protected virtual string IconKey => Utils.GetIconKey(ObjectNodeModel?.Type);

		public virtual bool CanCopyObject()
		{
			return true;
		}

		public virtual bool CanAcceptObject(ObjectModel objectNode, LibrarySourceModel source)
		{
			// Rejects when either source is missing or when this node's source is read-only.
			if (ObjectNodeModel.Source == null || source == null || ObjectNodeModel.Source.ReadOnly)
			{
				return false;
			}

			if (string.IsNullOrEmpty(objectNode.Reference) || objectNode.Reference.Equals(ObjectNodeModel.Reference))
			{
				return false;
			}

			// Null Contents gives null names, which IsValidParent treats as valid.
			var content = objectNode.Contents?.Select(a => a.Name);
			if (!IsValidParent(content))
			{
				return false;
			}

			return CanAcceptChild(objectNode);
		}

		/// <summary>
		/// The object's type must be listed as a child type of this node's type, and its Id must
		/// differ from the second item of every ancestor's GetObjectNodeModel(); this node itself
		/// is not checked.
		/// </summary>
		protected virtual bool CanAcceptChild(ObjectModel objectNode)
		{
			var allowedChilds = Utils.GetChildTypes(ObjectNodeModel.Type);

			if (string.IsNullOrEmpty(objectNode.Type) || !allowedChilds.Contains(objectNode.Type))
			{
				return false;
			}

			var childAlreadyExists = false;

			foreach (var parent in EnumerateParents())
			{
				if (parent.GetObjectNodeModel().Item2.Id == objectNode.Id)
				{
					childAlreadyExists = true;
					break;
				}
			}

			return !childAlreadyExists;
		}

		/// <summary>
		/// Walks upward and stops at the first parent that is not an ObjectNodeViewModel.
		/// </summary>
		private IEnumerable<ObjectNodeViewModel> EnumerateParents()
		{
			var current = Parent as ObjectNodeViewModel;

			while (current != null)
			{
				yield return current;
				current = current.Parent as ObjectNodeViewModel;
			}
		}

		public virtual async Task AcceptObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds)
		{
			await AcceptObjectInternal(objectNode, source, ObjectNodeModel, copyChilds);
		}

		protected async Task<ObjectModel> AcceptObjectInternal(ObjectModel objectNode, LibrarySourceModel source, IObjectNodeModel target, bool copyChilds)
		{
			if (objectNode == null)
			{
				return null;
			}

			if (Model is IObjectNodeModel model)
			{
				objectNode.Id = null; // -- Forces to generate a new id
				// The caller's object is changed in place, so it keeps the cleared Id and the new
				// ParentRef after the copy.
				objectNode.ParentRef = target.Reference;
				// The copy always goes into this node's source, whatever source the target has,
				// and the change notice is raised for that same source.
				var result = await _browserService.CopyObject(source, model.Source, objectNode.Reference, objectNode, copyChilds);
				_browserService.OnContentChanged(model.Source.Id);
				return result;
			}

			return null;
		}

		public virtual void SetDragDropData(IDataObject data)
		{
			// A node with no type or reference hands the drag to its parent, so the data describes
			// the nearest fully defined ancestor; with no such parent the data is left unset.
			if (ObjectNodeModel?.Type == null || ObjectNodeModel?.Reference == null)
			{
				if (Parent is IObjectBrowserNodeViewModel parent)
				{
					parent.SetDragDropData(data);
				}
			}
			else
			{
				data.SetData("Id", ObjectNodeModel.Id);
				data.SetData("Name", ObjectNodeModel.Name);
				data.SetData("ObjectType", ObjectNodeModel.Type);
				data.SetData("Reference", ObjectNodeModel.Reference);
				data.SetData("Source", ObjectNodeModel.Source);

				// ParentRef is written only when present, so readers must tolerate its absence.
				if (ObjectNodeModel.ParentRef != null)
				{
					data.SetData("ParentRef", ObjectNodeModel.ParentRef);
				}

				SetDragDropDataForCanvas(data);
			}
		}

		public virtual void StartSetDragDropContent(IDataObject data)
		{
			// Only the names of content items in the project language are packed; this forces the
			// lazy content load.
			data.SetData("Content", _contentItems.Value.Where(a => a.SameAsProjectLanguage).Select(o => o.Name).ToArray());
		}

		public virtual bool CanAcceptDrop(IDataObject draggedDataObject)
		{
			if (ObjectNodeModel.Source == null)
			{
				return false;
			}

			// The dragged nodes are checked first, then the content names, and last that the drag
			// comes from this node's source.
			var draggedData = draggedDataObject.GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[];

			var valid = draggedData.All(obj => CanAcceptDropObject(obj.ObjectNodeModel));

			if (!valid)
			{
				return false;
			}

			var content = (draggedDataObject.GetData("Content") as ContentModel[])?.Select(c => c.Name);
			if (!IsValidParent(content))
			{
				return false;
			}

			var source = draggedDataObject.GetData("Source") as LibrarySourceModel;
			// A drop is allowed only within the same source, and only when its id is non-null.
			return ObjectNodeModel.Source.Id == source.Id && source.Id != null;
		}

		protected bool CanAcceptDropObject(IObjectNodeModel model)
		{
			if (model == null)
			{
				return false;
			}

			// Rejects an empty reference, this node itself, and a node that is already a direct
			// child of this node.
			return !string.IsNullOrEmpty(model.Reference) &&
				   !model.Reference.Equals(ObjectNodeModel.Reference) &&
				   !(model.ParentRef?.Equals(ObjectNodeModel.Reference) ?? false);
		}

		protected ContentModel[] GetContentItems() => _browserService.GetContent(ObjectNodeModel.Source, ObjectNodeModel.Reference);

		protected override async Task UpdateBadgesAsyncInternal()
		{
			// Only object node models get badges.
			if (!(Model is IObjectNodeModel model))
			{
				return;
			}

			await AddSourceControlBadge(model);
		}

		private async Task EnsurePathInitialized()
		{
			if (!(Model is IObjectNodeModel model))
			{
				return;
			}

			// The path is resolved once and cached on the model; a Library with no resolved path
			// falls back to its source's folder path.
			if (model.FolderPath == null)
			{
				model.FolderPath = await _browserService.GetObjectPath(model.Source, model.GetObjectModel());

				if (model.FolderPath == null && model.Type == "Library")
				{
					model.FolderPath = model.Source.FolderPath;
				}
			}
		}

		private bool IsValidParent(IEnumerable<string> content)
		{
			// Each content name is validated with this node as the parent, and the scan stops at
			// the first invalid result; null or empty content yields no result and so counts as
			// valid.
			var v = content?.Select(a => _browserService.ValidateParent(a, ObjectNodeModel?.Source, ObjectNodeModel?.GetObjectModel())).FirstOrDefault(a => !a.IsValid);

			if (v == null)
			{
				return true;
			}

			// Reached only with an invalid result, so this returns false.
			return v.IsValid;
		}

		public virtual void AcceptDrop(IDataObject draggedDataObject)
		{
			AcceptDropInternal(draggedDataObject, ObjectNodeModel);
		}

		public virtual bool CanBeginDrag() => _stateService.AllowEditOperations;

		protected void AcceptDropInternal(IDataObject draggedDataObject, IObjectNodeModel target)
		{
			if (target == null)
			{
				return;
			}

			// Every dragged object is re-parented to the target's reference. The objects and
			// source are read from the data object here, before the work moves to a background
			// thread.
			var models = GetObjectModelsFromDraggedData(draggedDataObject, target.Reference);
			var source = GetSourceFromDraggedData(draggedDataObject);

			AcceptDropTask = Task.Run(async () =>
			{
				try
				{
					foreach (var model in models)
					{
						var newModel = await _browserService.CopyObject(source, target.Source, model.Reference, model, true);
						// A copy whose reference differs from the original is treated as a move,
						// and the original is deleted unless its source is read-only.
						if (newModel.Reference != model.Reference && !source.ReadOnly)
						{
							await _browserService.Delete(source, model);
						}
					}

					// Both sources are refreshed; if any copy throws, the exception is traced and
					// swallowed and this refresh is skipped.
					RefreshContent(source.Id, target.Source.Id);
				}
				catch (Exception ex)
				{
					ex.Trace();
				}
			});
		}

		protected IEnumerable<ObjectModel> GetObjectModelsFromDraggedData(IDataObject draggedDataObject, string parentRef)
		{
			// The projection is deferred; a missing drag array yields an empty sequence.
			var objects = (draggedDataObject.GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[])?.
					Select(obj => new ObjectModel
					{
						Name = obj.ObjectNodeModel?.Name,
						Type = obj.ObjectNodeModel?.Type,
						Reference = obj.ObjectNodeModel?.Reference,
						Id = obj.ObjectNodeModel?.Id,
						ParentRef = parentRef
					});

			return objects ?? Enumerable.Empty<ObjectModel>();
		}

		protected LibrarySourceModel GetSourceFromDraggedData(IDataObject draggedDataObject)
		{
			return draggedDataObject.GetData("Source") as LibrarySourceModel;
		}

		protected void RefreshContent(params string[] sources)
		{
			// The refresh and file system notice run through the dispatcher.
			_dispatcherService.BeginInvoke(() =>
			{
				EnsureRefresh();
				_browserService.NotifyFileSystemChanged(sources);
			}, true);
		}

		protected virtual void SetupPublishCommand()
		{
			// A read-only source gets no commands, so both flags stay false and both commands stay
			// null. The commands take lambdas and therefore read ObjectNodeModel when they run.
			if (!ObjectNodeModel.Source.ReadOnly)
			{
				PublishPossible = _objectBrowserPublishService.AcceptsPublish(ObjectNodeModel.Type);
				PublishCommand = _objectBrowserPublishService.GetPublishCommand(() => ObjectNodeModel);

				ExtractPossible = _objectBrowserPublishService.AcceptsLibrary(ObjectNodeModel.Type);
				ExtractLibraryCommand = _objectBrowserPublishService.GetExtractLibraryCommand(() => ObjectNodeModel);
			}
		}

		private void SetDragDropDataForCanvas(IDataObject data)
		{
			var screenModel = _browserService.GetContent(ObjectNodeModel.Source, ObjectNodeModel.Reference).FirstOrDefault();
			// The id joins a fixed prefix with the first content item's name, or with nothing when
			// there is no content.
			var customDataId = $"18f881f0-4676-4ddb-b34a-8e7c603c795d-{screenModel?.Name}";
			// Canvas data is added only when the activity query proxy exists and reports
			// compatible activities for this id.
			if (_services.ActivityQueryServiceProxy?.HasCompatibleActivities(customDataId) != true)
			{
				return;
			}

			data.SetData("DataIdDragKey", customDataId);
			// The id's entry carries "sourceId, reference", and the factory type is registered
			// under the workflow designer's item type format.
			data.SetData(customDataId, $"{ObjectNodeModel.Source.Id}, {ObjectNodeModel.Reference}");
			data.SetData(System.Activities.Presentation.DragDropHelper.WorkflowItemTypeNameFormat, typeof(ActivityPlaceholderFactory).AssemblyQualifiedName);
		}

		internal async Task AddSourceControlBadge(IObjectNodeModel model)
		{
			// Only nodes whose source id equals the local source's id get a badge.
			if (model.Source?.Id != _browserService.GetLocalSource()?.Id)
			{
				return;
			}

			// The folder path is filled in before the badge is requested; a null badge leaves
			// Badges unchanged.
			await EnsurePathInitialized();
			var badge = await _services.SourceControlUiService.GetSourceControlBadge(model);

			if (badge is null)
				return;
			Badges.Add(badge);
			OnPropertyChanged(nameof(HasBadges));
		}
	}
}
