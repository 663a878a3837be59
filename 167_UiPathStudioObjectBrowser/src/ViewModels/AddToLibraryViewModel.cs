/*
 * Backs the dialog that adds a screen or a UI element to a library: the user picks a parent node
 * in a tree, names the object, and can instead override an existing object of the same type.
 * Criteria carries the incoming data and is also the result: Save writes the name, taxonomy type
 * and parent, or the overridden object's identity, back into it. Parent validity is worked out by
 * IsParentValid and cached per selected node, and tree selection changes, Override changes and
 * validation errors all raise notifications for the computed title, message and button properties.
 * The content items are wrapped in models whose save or cancel runs without being awaited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.ObjectBrowser.ActivitiesApi;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.ViewModels.Validation;
using UiPath.Studio.ObjectBrowser.Views;

namespace UiPath.Studio.ObjectBrowser.ViewModels
{
    public class AddToLibraryViewModel : NotifyDataErrorInfoImpl
    {
        private readonly IObjectBrowserShellService _browserService;
        protected readonly IObjectBrowserDialogService _objectBrowserDialogService;
        private readonly Func<IObjectBrowserMainViewModel> _getMainViewModel;
        private readonly LibrarySourceModel _source;
        private readonly ObjectContentModel.Factory _objectContentModelFactory;
        private readonly IReadOnlyCollection<ObjectContentModel> _contentItems;
        private readonly ContentItemEditBehavior _contentItemEditBehavior;
        private bool _override;
        private IObjectNodeModel _previousParent;
        private bool _wasParentValid;
        private string _parentValidationMessage;
        private string _taxonomyType;
        private bool _showIndicateLink;

        public AddToLibraryViewModel(
            ICommandFactory commandFactory,
            IObjectBrowserShellService browserService,
            IObjectBrowserDialogService objectBrowserDialogService,
            Func<IObjectBrowserMainViewModel> getMainViewModel,
            LibrarySourceModel source,
            AddDialogObjectTreeModel objectTree,
            ObjectCreateCriteria criteria,
            ObjectContentModel.Factory objectContentModelFactory)
        {
            _browserService = browserService;
            _objectBrowserDialogService = objectBrowserDialogService;
            _getMainViewModel = getMainViewModel;
            _source = source;
            ObjectTree = objectTree;
            Criteria = criteria;
            _objectContentModelFactory = objectContentModelFactory;

            ShowPreviewImageCommand = commandFactory.CreateTaskCommand(OnShowPreview);
            QuickAddCommand = commandFactory.CreateTaskCommand(OnQuickAdd);

            WindowTitle = AddScreenDescriptor
                ? LocalizationResources.Resources.AddScreenToLibraryWindowTitle
                : LocalizationResources.Resources.AddUiElementToLibraryWindowTitle;

            DisplayTitle = AddScreenDescriptor
                ? LocalizationResources.Resources.AddScreenToLibraryDisplayTitle
                : LocalizationResources.Resources.AddUiElementToLibraryDisplayTitle;

            Description = AddScreenDescriptor
                ? LocalizationResources.Resources.AddScreenToLibraryDescription
                : LocalizationResources.Resources.AddUiElementToLibraryDescription;

            AddValidationRules();

            // Materialized once so the factory and Initialize run a single time per content item;
            // the lazy Select would run them again on every enumeration.
            _contentItems = GetContentItems().ToList();

            _contentItemEditBehavior = new ContentItemEditBehavior(_contentItems);

            ErrorsChanged += EditObjectViewModel_ErrorsChanged;

            if (ObjectTree != null)
            {
                ObjectTree.PropertyChanged += ObjectTree_PropertyChanged;
                // After a refresh, if nothing is selected yet but the criteria names a parent, the
                // node with that reference is selected.
                ObjectTree.RefreshCompleted += (_, e) =>
                {
                    if (ObjectTree.SelectedItem == null && Criteria.ParentRef != null)
                    {
                        ObjectTree.SelectNode(b => (b as IObjectNodeModel)?.Reference == Criteria.ParentRef);
                    }
                };
            }

            // Falls back to the object type when the criteria carries no taxonomy type.
            TaxonomyType = Criteria.TaxonomyType ?? Criteria.Type;
            TaxonomyTypes = _browserService.GetTaxonomyTypes().Select(a => new ObjectTypeViewModel(a)).ToList();
            OnPropertyChanged(nameof(TaxonomyTypes));

            IndicateScreenCommand = commandFactory.CreateTaskCommand(OnIndicateScreen);
        }

        public TreeNodeViewModel<INodeModel> SelectedItem => ObjectTree?.SelectedItem;
        public IObjectNodeModel SelectedModel => SelectedItem?.Model as IObjectNodeModel;

        public string WindowTitle { get; }
        public string DisplayTitle { get; set; }
        public string Description { get; set; }

        public byte[] PreviewImage => Criteria?.Images?.FirstOrDefault();
        public bool HasPreviewImage => PreviewImage != null;

        public ICommandBase QuickAddCommand { get; }

        public ICommandBase ShowPreviewImageCommand { get; }

        public delegate AddToLibraryViewModel Factory(LibrarySourceModel source, AddDialogObjectTreeModel objectTree,
            ObjectCreateCriteria criteria);

        public AddDialogObjectTreeModel ObjectTree { get; set; }

        public ObjectCreateCriteria Criteria { get; set; }

        public bool AddScreenDescriptor => Criteria.Type == "Screen";
        public bool AddElementDescriptor => Criteria.Type != "Screen";

        public string EmptyTreeHint => AddScreenDescriptor ? LocalizationResources.Resources.AddToLibrary_CreateAppHint : LocalizationResources.Resources.AddToLibrary_CreateScreenHint;

        public bool Override
        {
            get => _override;
            // Turning Override on is ignored unless the selected node has the same type as the
            // object being added; turning it off always applies.
            set
            {
                if (!OverrideEnabled && value)
                {
                    return;
                }

                _override = value;
                // Clears the parent cache, because whether a Screen node is a valid parent depends
                // on Override.
                _previousParent = null;
                OnPropertyChanged(nameof(Override));

                ComposeInfoMessage();

                // Name reads differently under Override, so the view must reload it.
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(FinishEnabled));
            }
        }

        /// <summary>
        /// Override is offered only when the selected node has the same type as the object being
        /// added, for example a Screen node while adding a screen.
        /// </summary>
        public bool OverrideEnabled => SelectedModel?.Type == Criteria.Type;

        public string OverrideLabel => AddScreenDescriptor ? LocalizationResources.Resources.OverrideScreen : LocalizationResources.Resources.OverrideElement;

        public string OverrideTooltip => AddScreenDescriptor ? LocalizationResources.Resources.OverrideScreenTooltip : LocalizationResources.Resources.OverrideElementTooltip;

        public string InfoMessage => AddScreenDescriptor
            ? LocalizationResources.Resources.AddScreenToLibraryInfo
            : LocalizationResources.Resources.AddUiElementToLibraryInfo;

        public bool ShowOverrideWarning => !ShowError && Override && OverrideEnabled;

        public string OverrideWarningMessage => LocalizationResources.Resources.AddUiElementToLibraryWarning;

        public string ErrorMessage => _parentValidationMessage ??
            (AddScreenDescriptor
                ? LocalizationResources.Resources.AddScreenToLibraryError
                : LocalizationResources.Resources.AddUiElementToLibraryError);

        public string NameLabel => AddScreenDescriptor
            ? LocalizationResources.Resources.ScreenNameLabel
            : LocalizationResources.Resources.UiElementNameLabel;

        public bool ShowError => !IsParentValid();

        public bool ShowInfo => !ShowError && !ShowOverrideWarning;

        public bool FinishEnabled => IsValid && IsParentValid() && SelectedItem != null;

        public IEnumerable<ObjectContentModel> ContentItems => _contentItems;

        public List<ObjectTypeViewModel> TaxonomyTypes { get; }

        public ICommand IndicateScreenCommand { get; }

        public string TaxonomyType
        {
            get => _taxonomyType;
            set => SetIfChanged(value, ref _taxonomyType);
        }

        public bool ShowIndicateLink
        {
            get => _showIndicateLink;
            set => SetIfChanged(value, ref _showIndicateLink);
        }

        /// <summary>
        /// Under Override the name belongs to an existing object, so the name rules are bypassed.
        /// </summary>
        public override bool IsValid => Override || base.IsValid;

        public string Name
        {
            // Shows the selected object's name under Override, but the setter always writes to
            // Criteria.Name.
            get => Override ? SelectedModel?.Name : Criteria.Name;
            set
            {
                Criteria.Name = value;
                OnPropertyChanged(nameof(Name));
            }
        }

        public string CriteriaDescription
        {
            get => Criteria.Description;
            set
            {
                Criteria.Description = value;
                OnPropertyChanged(nameof(CriteriaDescription));
            }
        }

        public IntPtr WindowHandle { get; set; }

        private IEnumerable<ObjectContentModel> GetContentItems()
        {
            // Each content entry is looked up through the browser service, and a new ContentModel
            // wraps the raw entry when the lookup returns null; null content gives an empty
            // sequence.
            var content = Criteria.Content?.Select(a => _browserService.GetContent(a) ?? new ContentModel(a)) ??
                Enumerable.Empty<ContentModel>();

            return content.Select(a =>
            {
                // The window handle is passed as a lambda, so each model reads WindowHandle when
                // it needs it rather than its value at construction.
                var model = _objectContentModelFactory(_source, null, a, () => WindowHandle, null);

                model.Initialize();

                return model;
            });
        }

        public void Cancel()
        {
            UiPath.Shared.Threading.TaskExtensions.DoNotAwait(_contentItemEditBehavior.Cancel());
        }

        public void Save()
        {
            // Name may be null; the trimmed value, or null, goes back into the criteria.
            Criteria.Name = Name?.Trim();
            Criteria.TaxonomyType = TaxonomyType;

            // An App node is not a direct parent: its selected version becomes the parent, and it
            // is null if the node is not an ApplicationViewModel or has no selected version.
            if (SelectedModel?.Type == "App")
            {
                Criteria.ParentRef = (SelectedItem as ApplicationViewModel)?.SelectedVersion?.Reference;
            }
            else
            {
                Criteria.ParentRef = SelectedModel?.Reference;
            }

            // Overriding copies the selected object's identity, parent, description and taxonomy
            // type over the user's input, so the existing object is replaced rather than a new one
            // created.
            if (OverrideEnabled && Override)
            {
                Criteria.Name = SelectedModel.Name;
                Criteria.ObjectRef = SelectedModel.Reference;
                Criteria.ParentRef = SelectedModel.ParentRef;
                Criteria.Description = SelectedModel.Description;
                Criteria.TaxonomyType = SelectedModel.GetObjectModel()?.TaxonomyType;
            }

            ObjectTree?.Dispose();
            // The content saves are started but not awaited, so Save returns before they finish.
            UiPath.Shared.Threading.TaskExtensions.DoNotAwait(_contentItemEditBehavior.Save());
        }

        /// <summary>
        /// Supplies current values by property name for the Name rules registered in
        /// AddValidationRules.
        /// </summary>
        protected override Dictionary<string, object> GetPropertiesValues()
        {
            return new Dictionary<string, object>
            {
                {nameof(Name), Name}
            };
        }

        private void EditObjectViewModel_ErrorsChanged(object sender, DataErrorsChangedEventArgs e)
        {
            OnPropertyChanged(nameof(FinishEnabled));
        }

        /// <summary>
        /// Only selection changes matter here; Name is validated again because the uniqueness rule
        /// is built from the tree.
        /// </summary>
        private void ObjectTree_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "SelectedItem")
            {
                return;
            }

            Validate(nameof(Name));
            ComposeInfoMessage();

            OnPropertyChanged(nameof(SelectedItem));
            OnPropertyChanged(nameof(OverrideEnabled));

            // If the new selection no longer allows Override, it is switched off, which also
            // resets the parent cache through the setter.
            if (!OverrideEnabled)
            {
                Override = false;
            }
        }

        /// <summary>
        /// All of these properties are computed, so raising the notifications is the only way the
        /// view learns they changed.
        /// </summary>
        private void ComposeInfoMessage()
        {
            OnPropertyChanged(nameof(ShowOverrideWarning));
            OnPropertyChanged(nameof(OverrideWarningMessage));
            OnPropertyChanged(nameof(ShowInfo));
            OnPropertyChanged(nameof(InfoMessage));
            OnPropertyChanged(nameof(ShowError));
            OnPropertyChanged(nameof(ErrorMessage));
        }

        private void AddValidationRules()
        {
            var factory = new ValidationRuleFactory(
                (source, name, parentRef) => _browserService.NameExists(source, name ?? "", parentRef), _source);

            // Cuts a name that reaches the limit to one below it; with MaxNameLenght 10, a
            // 12-character name keeps its first 9 characters.
            if (Name?.Length >= factory.MaxNameLenght)
            {
                Name = Name.Substring(0, factory.MaxNameLenght - 1);
            }

            // Each rule's message is picked by whether a screen or an element is being added.
            AddRule(
                factory.GetNewObjectUniqueNameRule(
                    nameof(Name),
                    ObjectTree,
                    AddScreenDescriptor
                        ? LocalizationResources.Resources.ObjectNameValidationMessage_Screen
                        : LocalizationResources.Resources.ObjectNameValidationMessage_UIElement),
                nameof(Name));

            AddRule(factory.GetObjectValidCharactersNameRule(
                    nameof(Name),
                    AddScreenDescriptor
                        ? LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_Screen
                        : LocalizationResources.Resources.ObjectNameValidCharactersValidationMessage_UIElement),
                nameof(Name));

            AddRule(factory.GetObjectNameLengthRule(
                    nameof(Name),
                    AddScreenDescriptor
                        ? LocalizationResources.Resources.ObjectNameLengthValidationMessage_Screen
                        : LocalizationResources.Resources.ObjectNameLengthValidationMessage_UIElement),
                nameof(Name));
        }

        private async Task OnShowPreview()
        {
            new ImagePopup {Owner = Application.Current.MainWindow, DataContext = this}.ShowDialog();
        }

        /// <summary>
        /// Quick add works only when the tree is empty and still has a first root item; adding a
        /// screen creates an App under it, while adding an element creates an app and a screen
        /// together.
        /// </summary>
        private async Task OnQuickAdd()
        {
            var queue = ObjectTree.TreeItems.FirstOrDefault();

            if (!ObjectTree.IsEmpty || queue == null)
            {
                return;
            }

            if (AddScreenDescriptor)
            {
                await _objectBrowserDialogService.Add(queue, "App");
            }
            else
            {
                await _objectBrowserDialogService.AddAppAndScreen(queue);
            }

            // Refreshes the main objects view so it shows what was just added.
            _getMainViewModel()?.ObjectsViewModel.Refresh();
        }

        /// <summary>
        /// A content node is never a valid parent. Otherwise the result is cached against the
        /// selected model, and state is reset only when that model differs from the previous one;
        /// at start, with nothing selected, both are null and the stored false is returned.
        /// </summary>
        private bool IsParentValid()
        {
            var valid = true;
            var parent = SelectedModel;
            var parentType = SelectedModel?.Type;

            if (SelectedItem?.Model is IContentModel)
            {
                return false;
            }

            if (parent == _previousParent)
            {
                return _wasParentValid;
            }

            _previousParent = parent;
            _parentValidationMessage = null;
            ShowIndicateLink = false;

            // A missing type or a Library node is always invalid.
            valid = parentType != null && parentType != "Library";

            if (valid)
            {
                // The && binds first: a screen can go under an App, or under a Screen only with
                // Override on; an element can go anywhere except directly under an App.
                valid = AddScreenDescriptor
                    ? parentType == "App" || parentType == "Screen" && Override
                    : parentType != "App";
            }

            if (valid)
            {
                // Each content item is checked against the parent and the first failure supplies
                // the error message; with no content the parent stays valid.
                var errors = Criteria.Content?.Select(a =>
                        _browserService.ValidateParent(a, parent?.Source, parent?.GetObjectModel()))
                    .FirstOrDefault(a => !a.IsValid);

                valid = errors?.IsValid ?? true;
                _parentValidationMessage = !valid ? errors?.ErrorMessage : null;

                // A Screen that fails the content check can show the indicate link when the
                // service reports an object selection for it.
                if (!valid && parentType == "Screen")
                {
                    if (_browserService.HasObjectSelection(parent?.Source, parent?.GetObjectModel()))
                    {
                        ShowIndicateLink = true;
                    }
                }
            }

            _wasParentValid = valid;

            return _wasParentValid;
        }

        /// <summary>
        /// Works only when a Screen is selected; only a true result from the selection dialog
        /// triggers the refresh.
        /// </summary>
        internal async Task OnIndicateScreen()
        {
            var screen = SelectedModel;
            if (screen?.Type != "Screen")
            {
                return;
            }

            var isIndicated = await _browserService.ShowObjectSelection(screen.Source, screen.GetObjectModel());

            if (isIndicated == true)
            {
                // The tree is refreshed and the same screen is selected again by its reference.
                await ObjectTree.OnRefresh();
                ObjectTree.SelectNode(a => (a as IObjectNodeModel)?.Reference == screen.Reference);
            }
        }
    }
}
