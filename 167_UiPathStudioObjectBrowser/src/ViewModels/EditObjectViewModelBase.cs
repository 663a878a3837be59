/*
 * Shared workflow behind the object add and edit dialogs. It edits a clone of the passed model,
 * validates its name, lists its content items with preview images, and handles indicate, save and
 * cancel against the browser service and source-control file access. Callers construct it and then
 * await Initialize, which registers the subclass rules, loads content and begins file access; a
 * false result means access was cancelled. Save trims the name, persists Model, saves content
 * edits and ends access. Cancel undoes content edits, deletes an object created during indicate,
 * and ends access. EditObjectViewModelBaseServices bundles the dependencies.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.ObjectBrowser.Views;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;
using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class EditObjectViewModelBase : NotifyDataErrorInfoImpl, IObjectEditor, IEditObjectViewModel
    {
        protected readonly LibrarySourceModel _source;
        private readonly EditObjectViewModelBaseServices _services;
        private readonly ObjectContentModel.Factory _objectContentModelFactory;
        protected readonly IObjectBrowserShellService _browserService;
        protected readonly ValidationRuleFactory _validFact;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        /// <summary>
        /// Image bytes gathered from all content items in order. _previewImageIndex points at the
        /// entry currently shown in PreviewImage.
        /// </summary>
        private List<byte[]> _previewImages;

        private int _previewImageIndex;

        private byte[] _previewImage;
        private bool _previousEnabled;
        private bool _nextEnabled;
        private bool _showNavigationButtons;
        private readonly ContentItemEditBehavior _contentItemEditBehavior;

        public string NameLabel { get; set; } = Resources.NameLabel;
        public ObservableCollection<ObjectContentModel> ContentItems { get; } =
            new ObservableCollection<ObjectContentModel>();

        public EditObjectViewModelBase(ObjectModel model, LibrarySourceModel source, EditObjectViewModelBaseServices services)
        {
            _browserService = services.BrowserService;
            _source = source;
            _services = services;

            _objectContentModelFactory = services.ObjectContentModelFactory;
            _extendedFileSystem = services.ExtendedFileSystem;

            var commandFactory = services.CommandFactory;

            PreviousCommand = commandFactory.CreateTaskCommand(OnPrevious);
            NextCommand = commandFactory.CreateTaskCommand(OnNext);
            ShowPreviewImage = commandFactory.CreateTaskCommand(OnShowPreview);
            IndicateCommand = commandFactory.CreateTaskCommand(IndicateInternal, CanIndicate);

            // IsNew is decided from the passed model before cloning, and all later edits go
            // through the clone held in Model.
            IsNew = model.Reference == null;
            Model = model.Clone();
            // The name-existence check is passed as a lambda, so the rules query the browser
            // service when they validate rather than using a snapshot.
            _validFact = new ValidationRuleFactory((b, name, parentRef) => _browserService.NameExists(b, name, parentRef), _source);
            // Any change in validation errors re-raises IsValid so that bindings on it refresh.
            ErrorsChanged += EditObjectViewModel_ErrorsChanged;

            _contentItemEditBehavior = new ContentItemEditBehavior(ContentItems);
        }

        /// <summary>
        /// The order matters: rules are added first, then content and images load, and file access
        /// begins last. Returns false only when BeginAccessAsync reports a cancelled request, and
        /// true otherwise, including when no access args are produced.
        /// </summary>
        public async Task<bool> Initialize()
        {
            AddValidationRules();
            await RefreshContent();

            return await InitializeFileAccess();
        }

        /// <summary>
        /// Rebuilds the content list from the service and reloads every preview image. It runs
        /// during initialization and again after a successful indicate.
        /// </summary>
        protected async Task RefreshContent()
        {
            ContentItems.Clear();
            foreach (var content in await GetContentItems())
            {
                ContentItems.Add(content);
            }

            OnPropertyChanged(nameof(ContentItems));
            OnPropertyChanged(nameof(HasItems));

            await InitializeContentImages();
        }

        public bool IsNew { get; }
        public ObjectModel Model { get; private set; }
        public string DisplayTitle { get; set; }

        public string WindowTitle { get; set; }
        public string Description { get; set; }
        public string FinishButtonText { get; set; }
        public string CancelButtonText { get; set; }
        public IntPtr WindowHandle { get; set; }

        public string Name
        {
            get { return Model.Name; }
            set { Model.Name = value; OnPropertyChanged(nameof(Name)); }
        }

        public byte[] PreviewImage
        {
            get { return _previewImage; }
            set { SetIfChanged(value, ref _previewImage); }
        }

        public bool PreviousEnabled
        {
            get { return _previousEnabled; }
            set { SetIfChanged(value, ref _previousEnabled); }
        }

        public bool NextEnabled
        {
            get { return _nextEnabled; }
            set { SetIfChanged(value, ref _nextEnabled); }
        }

        public bool ShowNavigationButtons
        {
            get { return _showNavigationButtons; }
            set { SetIfChanged(value, ref _showNavigationButtons); }
        }

        /// <summary>
        /// A read-only editor is never valid, even when it has no errors.
        /// </summary>
        public override bool IsValid => IsEnabled && base.IsValid;
        public ICommandBase IndicateCommand { get; }
        public ICommandBase PreviousCommand { get; }
        public ICommandBase NextCommand { get; }
        public ICommandBase ShowPreviewImage { get; }
        public bool HasItems => ContentItems?.Any() ?? false;
        public bool IsEnabled => !IsReadOnly;
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// For each content item, asks for its image identifiers and fetches the bytes of each
        /// image one at a time. It then resets to the first image, and the navigation buttons show
        /// only when there are at least two images. Each content model also receives this method as
        /// a callback, so content edits can reload the previews.
        /// </summary>
        private async Task InitializeContentImages()
        {
            _previewImages = new List<byte[]>();

            foreach (var contentItem in ContentItems)
            {
                var images = await _browserService.GetImages(_source, Model.Reference, contentItem.Name);
                if (images != null)
                {
                    foreach (var image in images)
                    {
                        _previewImages.Add(await _browserService.GetImage(_source, image));
                    }
                }
            }

            PreviewImage = _previewImages.FirstOrDefault();
            _previewImageIndex = 0;
            PreviousEnabled = false;
            NextEnabled = _previewImages.Count > 1;
            ShowNavigationButtons = _previewImages.Count > 1;
        }

        /// <summary>
        /// Steps back one image when possible, then recomputes both buttons from the index.
        /// Example: with 3 images at index 1, it moves to 0, disabling Previous and enabling Next.
        /// </summary>
        private async Task OnPrevious()
        {
            if (_previewImageIndex > 0)
            {
                _previewImageIndex--;
                PreviewImage = _previewImages[_previewImageIndex];
            }

            PreviousEnabled = _previewImageIndex > 0;
            NextEnabled = _previewImageIndex < _previewImages.Count - 1;
        }

        /// <summary>
        /// Mirror of OnPrevious. Example: with 3 images at index 1, it moves to 2, enabling
        /// Previous and disabling Next.
        /// </summary>
        private async Task OnNext()
        {
            if (_previewImageIndex < _previewImages.Count - 1)
            {
                _previewImageIndex++;
                PreviewImage = _previewImages[_previewImageIndex];
            }

            PreviousEnabled = _previewImageIndex > 0;
            NextEnabled = _previewImageIndex < _previewImages.Count - 1;
        }

        /// <summary>
        /// Opens a modal popup whose DataContext is this view model, so it shows the same
        /// PreviewImage and uses the same navigation commands.
        /// </summary>
        private async Task OnShowPreview()
        {
            new ImagePopup
            {
                Owner = Application.Current.MainWindow,
                DataContext = this
            }.ShowDialog();
        }

        private void EditObjectViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            OnPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Initialize calls this method. Subclasses override it to register their name rules, and
        /// the base registers none.
        /// </summary>
        protected virtual void AddValidationRules()
        {
        }

        /// <summary>
        /// Only Name is exposed to the validation base, which matches the rules the subclasses
        /// register.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                { nameof(Name), Name }
            };
        }

        /// <summary>
        /// Wraps each raw item from the service in a content model that receives the window handle
        /// and an image-refresh callback; a null result yields an empty sequence. The Select is
        /// lazy, so each model is created and initialized only when RefreshContent enumerates it.
        /// </summary>
        private async Task<IEnumerable<ObjectContentModel>> GetContentItems()
        {
            var items = await _browserService.GetContentAsync(_source, Model.Reference);

            return items?.Select(item =>
            {
                var vm = _objectContentModelFactory(_source, Model, item, () => WindowHandle, async () => await InitializeContentImages());
                vm.Initialize();
                return vm;
            }) ?? Enumerable.Empty<ObjectContentModel>();
        }

        /// <summary>
        /// The indicate command is enabled only when the browser service reports a selection for
        /// the model. EditScreenViewModel re-queries this check after it changes the selection
        /// name.
        /// </summary>
        internal bool CanIndicate()
        {
            return _browserService.HasObjectSelection(_source, Model);
        }

        public bool SavedOnIndicate { get; set; }

        /// <summary>
        /// Runs the OnIndicate subscribers first. A new object is then saved, so it exists in the
        /// library before indicating, and SavedOnIndicate is set. When the selection returns true,
        /// content is reloaded. Otherwise the just-saved new object is deleted again and its
        /// reference cleared, which returns it to the unsaved state. For an existing object, a
        /// result other than true changes nothing.
        /// </summary>
        internal async Task IndicateInternal()
        {
            if (OnIndicate != null)
            {
                await OnIndicate();
            }

            if (IsNew)
            {
                await Save();
                SavedOnIndicate = true;
            }

            var focused = await _browserService.ShowObjectSelection(_source, Model);

            if (focused == true)
            {
                await RefreshContent();
            }
            else if (IsNew)
            {
                await _browserService.Delete(_source, Model);
                Model.Reference = null;
                SavedOnIndicate = false;
            }
        }

        /// <summary>
        /// Awaited before indicating. When several handlers subscribe, only the task returned by
        /// the last one is awaited.
        /// </summary>
        public event Func<Task> OnIndicate;

        /// <summary>
        /// A read-only editor skips every step, including EndAccess. The trimmed name is assigned
        /// through Name so bindings are notified, and Model is then replaced by the object the
        /// service returns.
        /// </summary>
        public virtual async Task Save()
        {
            if (IsReadOnly)
            {
                return;
            }

            Name = Name?.Trim();
            Model = await Save(Model);
            await _contentItemEditBehavior.Save();
            await EndAccess();
        }

        /// <summary>
        /// Acts only on saved objects. It focuses the object in the browser and, when the item's
        /// owner is an add-dialog tree, selects the node with the matching reference.
        /// </summary>
        public void Focus(TreeNodeViewModel<INodeModel> item)
        {
            if (!string.IsNullOrEmpty(Model?.Reference))
            {
                _browserService.FocusObject(null, Model.Reference);

                var node = (item.Owner as AddDialogObjectTreeModel)
                    ?.GetAllNodes()?.FirstOrDefault(n => n.GetObjectNodeModel().Item2.Reference == Model?.Reference);
                if (node != null)
                {
                    node.IsSelected = true;
                }
            }
        }

        /// <summary>
        /// Releases the source-control access begun in InitializeFileAccess. It does nothing when
        /// the editor is read-only, when Model is null, or when the factory returns no args.
        /// </summary>
        private async Task EndAccess()
        {
            if (IsReadOnly)
            {
                return;
            }

            if (Model == null)
            {
                return;
            }

            var args = await _services.SourceControlArgsFactory.CreateEndAccessArgs(_source, Model);
            if (args != null)
            {
                await _extendedFileSystem.EndAccessAsync(args);
            }
        }

        /// <summary>
        /// Unlike Save, this runs even when the editor is read-only. It removes an object created
        /// by IndicateInternal, so a cancelled add leaves nothing behind.
        /// </summary>
        public virtual async Task Cancel()
        {
            await _contentItemEditBehavior.Cancel();

            if (SavedOnIndicate)
            {
                await _browserService.Delete(_source, Model);
            }

            await EndAccess();
        }

        protected Task<ObjectModel> Save(ObjectModel model) => _browserService.Save(_source, model);

        /// <summary>
        /// Requests source-control access to the object. A cancelled request stops initialization,
        /// and any other result sets up the read-only state.
        /// </summary>
        private async Task<bool> InitializeFileAccess()
        {
            var args = await _services.SourceControlArgsFactory.CreateBeginAccessArgs(_source, Model, true);

            if (args != null)
            {
                var result = await _extendedFileSystem.BeginAccessAsync(args);
                if (result != null && result.IsCanceled)
                {
                    return false;
                }
                HandleAccessResult(result);
            }

            return true;
        }

        /// <summary>
        /// Only a ReadOnly access mode makes the editor read-only; a null result leaves it
        /// editable. The decorator is formatted around the current title, so titles set in subclass
        /// constructors are kept.
        /// </summary>
        private void HandleAccessResult(IBeginAccessResult result)
        {
            IsReadOnly = result?.AccessMode == AccessMode.ReadOnly;
            if (IsReadOnly)
            {
                WindowTitle = string.Format(UiPath.Studio.App.Desktop.LocalizationResources.strings.Window_Title_ReadOnlyDecorator, WindowTitle);
            }
        }
    }

    /// <summary>
    /// Groups the editor dependencies so that subclasses and their factories pass one object
    /// instead of six.
    /// </summary>
    public class EditObjectViewModelBaseServices
    {
        public EditObjectViewModelBaseServices(
            ObjectContentModel.Factory objectContentModelFactory,
            IObjectBrowserShellService browserService,
            Func<ISourceControlServiceRepository> sourceControlServices,
            IAccessArgsFactory sourceControlArgsFactory,
            IExtendedFileSystem extendedFileSystem,
            ICommandFactory commandFactory)
        {
            ObjectContentModelFactory = objectContentModelFactory;
            BrowserService = browserService;
            // Stored as a function, so the repository is obtained only when the function is
            // called.
            GetSourceControlServiceRepo = sourceControlServices;
            SourceControlArgsFactory = sourceControlArgsFactory;
            ExtendedFileSystem = extendedFileSystem;
            CommandFactory = commandFactory;
        }

        public ObjectContentModel.Factory ObjectContentModelFactory { get; }
        public IObjectBrowserShellService BrowserService { get; }
        public Func<ISourceControlServiceRepository> GetSourceControlServiceRepo { get; }
        public IAccessArgsFactory SourceControlArgsFactory { get; }
        public IExtendedFileSystem ExtendedFileSystem { get; }
        public ICommandFactory CommandFactory { get; }

    }
}
