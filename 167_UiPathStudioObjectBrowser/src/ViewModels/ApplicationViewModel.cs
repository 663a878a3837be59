/*
 * Defines the tree node for an application in the object browser. It can act on the application
 * itself or on one of its versions, depending on ShowAllVersions. Setting Model reloads Versions
 * from the children factory and selects the version whose Name sorts last. That selected version
 * is then the target for drops, accepted objects and library extraction. When ShowAllVersions is
 * true, those operations go to the application node instead, and only "AppVersion" nodes are
 * accepted. Otherwise only "Screen" nodes are accepted. The constructor has to set Model before
 * calling SetupPublishCommand so that a selected version already exists.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.MVVM.Commands;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels;
using UiPath.Shared.Extensions;
using static System.Threading.Tasks.Task;
using NodeTreeView = UiPath.Studio.App.Desktop.TreeNodes.TreeNodeViewModel<UiPath.Studio.ObjectBrowser.NodeModels.INodeModel>;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class ApplicationViewModel : ObjectNodeViewModel, IApplicationViewModel, IObjectBrowserNodeViewModel
    {
        private bool _showAllVersions;
        /// <summary>
        /// The version that drops and extraction go to when ShowAllVersions is false. It holds its
        /// last non-null value.
        /// </summary>
        private IObjectNodeModel _selectedVersion;
        private readonly IObjectBrowserShellService _objectBrowserShellService;
        private readonly IObjectBrowserChildrenFactory _objectBrowserChildrenFactory;

        public delegate ApplicationViewModel Factory(NodeTreeView parent, INodeModel model, bool showAllVersions);

        /// <summary>
        /// Filled only by PopulateVersions. It is cleared and refilled each time Model is set.
        /// </summary>
        public ObservableCollection<IObjectNodeModel> Versions { get; set; } = new ObservableCollection<IObjectNodeModel>();

        public ApplicationViewModel(NodeTreeView parent, INodeModel model, bool showAllVersions, IObjectBrowserShellService objectBrowserShellService, IObjectBrowserChildrenFactory objectBrowserChildrenFactory, ObjectNodeViewModelServices services) : base(parent, model, services)
        {
            // Both services are assigned before Model, so the Model setter's call to
            // PopulateVersions can reach the children factory.
            _objectBrowserChildrenFactory = objectBrowserChildrenFactory;
            _objectBrowserShellService = objectBrowserShellService;
            Model = model;
            ShowAllVersions = showAllVersions;

            if (ObjectNodeModel.Description != null)
            {
                Tooltip = ObjectNodeModel.Description;
            }
            else if (ReferenceEquals(ObjectNodeModel.Source, services.BrowserService.GetMachineSource()))
            {
                Tooltip = Resources.SnippetsDescriptors_ApplicationTooltip;
            }
            else
            {
                Tooltip = Resources.ProjectUIDescriptors_ApplicationTooltip;
            }
            // The reference line is always appended after a blank line, whichever tooltip was
            // chosen above.
            Tooltip += Environment.NewLine + Environment.NewLine + string.Format(Resources.ObjectBrowser_ReferenceFormat, ObjectNodeModel.Reference);

            SetupPublishCommand();
        }

        protected override string IconKey => "AppIcon";

        public IObjectNodeModel SelectedVersion
        {
            get
            {
                return _selectedVersion;
            }
            set
            {
                // Null is ignored, so a reload that finds no versions keeps the previous selection
                // instead of clearing it.
                if (value == null)
                {
                    return;
                }
                _selectedVersion = value;
                OnPropertyChanged(nameof(SelectedVersion));
            }
        }

        public override INodeModel Model
        {
            get => base.Model;
            set
            {
                base.Model = value;
                PopulateVersions();
            }
        }

        public override bool HasVersion => true;

        public bool ShowAllVersions
        {
            get =>  _showAllVersions;
            set => SetIfChanged(value, ref _showAllVersions);
        }

        protected override void SetupPublishCommand()
        {
            // Commands are set up only when the source exists and is writable, and a version has
            // been selected. ReadOnly == false is false for a null Source. Extraction reads
            // SelectedVersion lazily through the lambda, so it acts on the selection at execution
            // time. Publishing targets the application node.
            if (Model is IObjectNodeModel model)
            {
                if (model.Source?.ReadOnly == false && SelectedVersion != null)
                {
                    ExtractPossible = _objectBrowserPublishService.AcceptsLibrary(SelectedVersion.Type);
                    ExtractLibraryCommand = _objectBrowserPublishService.GetExtractLibraryCommand(() => SelectedVersion);
                    PublishPossible = _objectBrowserPublishService.AcceptsPublish(ObjectNodeModel.Type);
                    PublishCommand = _objectBrowserPublishService.GetPublishCommand(() => ObjectNodeModel);
                }
            }
        }

        public void PopulateVersions()
        {
            var objectModel = Model as IObjectNodeModel;
            // Without a source the existing list is left untouched.
            if (objectModel?.Source == null)
            {
                return;
            }

            Versions.Clear();
            // A missing children factory is treated like a node with no children, which leaves
            // Versions empty.
            foreach (var version in _objectBrowserChildrenFactory?.GetChildren(objectModel) ?? new IObjectNodeModel[0])
            {
                Versions.Add(version);
            }
            // Names compare as strings, not as numbers. For "v10" and "v2", "v2" sorts last and
            // becomes the selection, because '2' sorts after '1'.
            SelectedVersion = Versions.OrderByDescending(v => v.Name).FirstOrDefault();
        }

        public override bool CanCopyObject()
        {
            // Applications from the machine source can never be copied, whatever the base class
            // allows.
            if (_objectBrowserShellService.IsMachineSource(ObjectNodeModel.Source))
            {
                return false;
            }

            return base.CanCopyObject();
        }

        public override async Task AcceptObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds)
        {
            // The accepted object goes under the application itself when all versions are shown,
            // and under the selected version otherwise.
            if (ShowAllVersions)
            {
                await AcceptObjectInternal(objectNode, source, ObjectNodeModel, copyChilds);
            }
            else
            {
                await AcceptObjectInternal(objectNode, source, SelectedVersion, copyChilds);
            }
        }

        protected override bool CanAcceptChild(ObjectModel objectNode)
        {
            // Expects an exact, case-sensitive match: "AppVersion" when all versions are shown,
            // and "Screen" when only the selected version is.
            if (ShowAllVersions)
            {
                return !string.IsNullOrEmpty(objectNode.Type) && objectNode.Type.Equals("AppVersion");
            }
            else
            {
                return !string.IsNullOrEmpty(objectNode.Type) && objectNode.Type.Equals("Screen");
            }
        }

        public override void AcceptDrop(IDataObject draggedDataObject)
        {
            if (ShowAllVersions)
            {
                AcceptDropInternal(draggedDataObject, ObjectNodeModel);
            }
            else
            {
                AcceptDropInternal(draggedDataObject, SelectedVersion);
            }
        }

        public override bool CanAcceptDrop(IDataObject draggedDataObject)
        {
            if (!base.CanAcceptDrop(draggedDataObject))
            {
                return false;
            }

            return (draggedDataObject
                .GetData("RawObjectDragKey") as IObjectBrowserNodeViewModel[]).All(item =>
                {
                    var type = item.ObjectNodeModel?.Type;
                    if (type == null)
                    {
                        return false;
                    }

                    if (ShowAllVersions)
                    {
                        return !string.IsNullOrEmpty(item.ObjectNodeModel.Type) && type.Equals("AppVersion");
                    }
                    // A drop is rejected when no version is selected, because the ?? true fallback
                    // applies. It is also rejected when the dragged node's ParentRef equals the
                    // selected version's Reference, meaning it already belongs there.
                    if (SelectedVersion?.Reference.Equals(item.ObjectNodeModel?.ParentRef) ?? true)
                    {
                        return false;
                    }

                    return !string.IsNullOrEmpty(type) && type.Equals("Screen");
                });

        }
    }
}
