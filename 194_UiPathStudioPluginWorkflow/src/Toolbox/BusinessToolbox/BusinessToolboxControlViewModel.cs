/*
 * Builds and filters the business toolbox. Activities from the loader service are split into a
 * Resources root and an Actions root, each tagged with a category string. The category list
 * combines the expression service's categories with fixed All, Common and Other entries.
 * ApplyFilters sets each activity's visibility and weight, by fuzzy search when a search is active
 * or by the checked category when none is. Tree and categories are rebuilt in full when activities
 * change or expression providers load, then the current filter is reapplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.Trees;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Contracts.MVVM.ViewModel;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared;
using System.Collections.ObjectModel;
using System.Activities.Presentation;
using Colors = System.Windows.Media.Colors;
using UiPath.Studio.App.Search;
using System.Windows.Threading;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    internal sealed class BusinessToolboxControlViewModel : NotifyPropertyChangedImpl, ITreeDragEvents, IInteractActiveItemViewModel, ITriggerActivate
    {
        private readonly IActivityLoaderService _activityLoaderService;
        private readonly IToolboxWindowService _toolboxWindowService;
        private readonly IExpressionService _expressionService;

        /// <summary>
        /// True when any root has at least one visible child after the last filtering pass.
        /// </summary>
        public bool AnythingVisible => FilteredChildren.Any(n => n.HasChildren);

        public const string OtherCategoryColorCode = "#800080"; // Purple
        public const string CommonCategoryColorCode = "#FFA500"; // Orange
        /// <summary>
        /// Null when there is no current Application or the IconNormalGray resource is not a
        /// SolidColorBrush.
        /// </summary>
        public static readonly string SystemCategoryColorCode = (Application.Current?.TryFindResource("IconNormalGray") as SolidColorBrush)?.Color.ToString();

        string _searchStringWithoutSpaces = ""; // search string is used for search terms which may contain whitespaces (i.e. Log message)
        /// <summary>
        /// Last applied search with whitespace removed; StartSearch compares against it to skip
        /// repeated searches.
        /// </summary>
        string _previousSearch = "";

        private string _searchString = "";
        public string SearchString
        {
            get => _searchString;
            set
            {
                _searchString = value;
                OnPropertyChanged(nameof(SearchString));
            }
        }

        public Command<string> StartSearchCommand { get; }

        /// <summary>
        /// Shared static instance: its Id "Category.All" makes ShouldShowUnderSelectedCategory show
        /// every activity, and it is the fallback when no category is checked.
        /// </summary>
        private static readonly BusinessCategoryViewModel AllActivitiesCategory = new BusinessCategoryViewModel
        {
            Name = LocalizationResources.strings.BusinessToolbox_AllFilterName,
            Description = LocalizationResources.strings.BusinessToolbox_AllFilterDescription,
            Id = "Category.All",
            IsChecked = true
        };

        private BusinessCategoryViewModel _selectedCategory = AllActivitiesCategory;

        /// <summary>
        /// FilterString equals the Common name, which GetBusinessActivityModel also assigns to
        /// uncategorised activities from a Statements namespace, so those match this entry.
        /// </summary>
        private static readonly BusinessCategoryViewModel CommonActivitiesCategory = new BusinessCategoryViewModel
        {
            Name = LocalizationResources.strings.BusinessToolbox_CommonFilterName,
            Description = LocalizationResources.strings.BusinessToolbox_CommonFilterDescription,
            Color = new SolidColorBrush(ColorConverter.ConvertFromString(CommonCategoryColorCode) is Color c ? c : Colors.Orange),
            FilterString = LocalizationResources.strings.BusinessToolbox_CommonFilterName
        };

        /// <summary>
        /// FilterString equals the Other name, which GetBusinessActivityModel assigns to every
        /// other uncategorised activity, so those match this entry.
        /// </summary>
        private static readonly BusinessCategoryViewModel OtherActivitiesCategory = new BusinessCategoryViewModel
        {
            Name = LocalizationResources.strings.BusinessToolbox_OtherFilterName,
            Description = LocalizationResources.strings.BusinessToolbox_OtherFilterDescription,
            Color = new SolidColorBrush(ColorConverter.ConvertFromString(OtherCategoryColorCode) is Color c ? c : Colors.Purple),
            FilterString = LocalizationResources.strings.BusinessToolbox_OtherFilterName
        };

        /// <summary>
        /// Holds only the expression service's categories, so IsUnknownCategory can test activities
        /// against them without the All, Common and Other entries.
        /// </summary>
        private List<BusinessCategoryViewModel> CategoriesFromPackages { get; } = new List<BusinessCategoryViewModel>();

        public ObservableCollection<BusinessRootNodeModel> FilteredChildren { get; } = new ObservableCollection<BusinessRootNodeModel>();

        public ObservableCollection<BusinessCategoryViewModel> Categories { get; } = new ObservableCollection<BusinessCategoryViewModel>();

        public BusinessToolboxControlViewModel(
            IActivityLoaderService activityLoaderService,
            IToolboxWindowService toolboxWindowService,
            ICommandFactory commandFactory,
            IExpressionService expressionService,
            IResourceIconsService resourceIconsService)
        {
            _activityLoaderService = activityLoaderService;
            _toolboxWindowService = toolboxWindowService;
            _expressionService = expressionService;

            // Set on the shared static All entry each time a view model is constructed.
            AllActivitiesCategory.Color = resourceIconsService?.GetBrushFromKey("ShowAllActivitiesIcon");

            _activityLoaderService.ActivitiesChanged += ActivityLoaderService_ActivitiesChanged;

            StartSearchCommand = commandFactory.CreateCommand<string>(StartSearch);
           
            // Builds the tree once here; after this, ActivitiesChanged and ProvidersLoaded events
            // rebuild it in full.
            UpdateToolboxTreeView();
            _expressionService.ProvidersLoaded += _expressionService_ProvidersLoaded;

        }

        /// <summary>
        /// Only activity nodes can be dragged: the class name is stored under the workflow item
        /// format with a Copy effect, and any other node gives None.
        /// </summary>
        public DragDropEffects OnBeginDrag(object draggedObjectViewModel, IDataObject draggedDataObject)
        {
            if (draggedObjectViewModel is BusinessActivityModel am)
            {
                draggedDataObject.SetData(DragDropHelper.WorkflowItemTypeNameFormat, am.ClassName);
                return DragDropEffects.Copy;
            }
            return DragDropEffects.None;
        }

        /// <summary>
        /// The toolbox never accepts drops onto its own items.
        /// </summary>
        public DragDropEffects OnDragOver(IDataObject draggedDataObject, object targetElementViewModel)
        {
            return DragDropEffects.None;
        }

        public Task OnDrop(IDataObject draggedDataObject, object targetElementViewModel, DropTargetArea targetArea)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Activity nodes and plain class-name strings are inserted through the toolbox window
        /// service, with context passed only when it is an ActivitySearchContext. A category item
        /// clears the search and refilters; the selection itself is read from whichever category
        /// IsChecked.
        /// </summary>
        public void ExecuteItem(object item, object context = null)
        {
            if (item is BusinessActivityModel am)
            {
                _toolboxWindowService.InsertActivity(am.ClassName, context as ActivitySearchContext);
            }
            else if (item is BusinessCategoryViewModel)
            {
                ClearSearch();

                ApplyFilters();
            }
            else if (item is string activityClassName)
            {
                _toolboxWindowService.InsertActivity(activityClassName, context as ActivitySearchContext);
            }
        }

        public void DeleteItem(object item)
        {
            throw new NotSupportedException();
        }

        public void RenameItem(object item) => throw new NotSupportedException();

        public void DisplayHelpForItem(object item)
        {
            throw new NotSupportedException();
        }

        public event EventHandler ActivateTriggered;

        /// <summary>
        /// Only raises ActivateTriggered; nothing happens when no handler is attached.
        /// </summary>
        public void Activate()
        {
            ActivateTriggered?.Invoke(this, EventArgs.Empty);
        }
        public void OnEndDrag(IDataObject draggedDataObject)
        { }

        /// <summary>
        /// Searches every child of each root, hidden ones included, and returns the first match's
        /// icon, or null when no activity has that class name.
        /// </summary>
        public DrawingImage GetActivityIcon(string typeName)
        {
            var activity = FilteredChildren
                .SelectMany(r => r.Children)
                .FirstOrDefault(am => am.ClassName == typeName);

            return activity?.Icon;
        }

        /// <summary>
        /// The rebuild is queued on the application dispatcher, so the bound collections change on
        /// the UI thread rather than inside the event handler.
        /// </summary>
        private void _expressionService_ProvidersLoaded(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    UpdateToolboxTreeView();
                }));
        }

        /// <summary>
        /// Orders the list as All first, then package categories plus Common sorted by name, then
        /// Other only if at least one loaded activity falls under it.
        /// </summary>
        private void UpdateCategories()
        {
            Categories.Clear();
            CategoriesFromPackages.Clear();

            var activities = _activityLoaderService.GetActivities();

            // Must be filled before the Other check below, because classifying an activity reads
            // CategoriesFromPackages through IsUnknownCategory.
            CategoriesFromPackages.AddRange(_expressionService.GetActivityCategories().Select(GetBusinessCategoryViewModel));
            
            var categoriesToAdd = new List<BusinessCategoryViewModel>();
            categoriesToAdd.AddRange(CategoriesFromPackages);
            categoriesToAdd.Add(CommonActivitiesCategory);

            Categories.Add(AllActivitiesCategory);
            Categories.AddRange(categoriesToAdd.OrderBy(c => c.Name));

            if (activities.Any(x => ShouldShowUnder(x, OtherActivitiesCategory)))
            {
                Categories.Add(OtherActivitiesCategory);
            }
        }

        /// <summary>
        /// FilterString is the second slash-separated part of the id, so an id "A/B" gives "B". A
        /// color string that does not convert becomes the default transparent black Color.
        /// </summary>
        private BusinessCategoryViewModel GetBusinessCategoryViewModel(ActivityCategory ac)
        {
            return new BusinessCategoryViewModel
            {
                Name = ac.Label,
                Description = ac.Description,
                Id = ac.Id,
                Color = new SolidColorBrush(ColorConverter.ConvertFromString(ac.Color) is Color c ? c : default(Color)),
                FilterString = ac.Id.Split('/')[1]
            };
        }

        /// <summary>
        /// With a search, the fuzzy match decides visibility and supplies the weight. Without one,
        /// the selected category decides and the weight stays 0, so each root then orders its
        /// visible children by name alone.
        /// </summary>
        private void ApplyFilters()
        {
            _selectedCategory = Categories.FirstOrDefault(category => category.IsChecked) ?? AllActivitiesCategory;

            bool hasSearch = !string.IsNullOrWhiteSpace(_searchStringWithoutSpaces);

            foreach (var filteredChild in FilteredChildren)
            {
                foreach (var businessActivityModel in filteredChild.Children)
                {
                    var weight = 0.0;
                    businessActivityModel.IsVisible = hasSearch ? HasFuzzyMatch(businessActivityModel, _searchString, _searchStringWithoutSpaces, businessActivityModel.Category, out weight)
                                  : ShouldShowUnderSelectedCategory(businessActivityModel);
                    businessActivityModel.Weight = weight;
                }

                // Each root must be refreshed so its FilteredChildren and HasChildren bindings
                // pick up the new IsVisible and Weight values.
                filteredChild.Refresh();
            }
            OnPropertyChanged(nameof(AnythingVisible));
        }

        private bool ShouldShowUnderSelectedCategory(BusinessActivityModel activityModel) =>
            _selectedCategory.Id == "Category.All" || ShouldShowUnder(activityModel, _selectedCategory);

        /// <summary>
        /// Case-insensitive substring test, so a category "x/Mail" matches the filter string
        /// "mail".
        /// </summary>
        private static bool ShouldShowUnder(BusinessActivityModel businessActivityModel, BusinessCategoryViewModel category) =>
            businessActivityModel.Category.IndexOf(category.FilterString, StringComparison.OrdinalIgnoreCase) > -1;

        /// <summary>
        /// Converts the loader's model first, so an uncategorised activity gets its Common or Other
        /// fallback before the test.
        /// </summary>
        private bool ShouldShowUnder(ActivityModel activityModel, BusinessCategoryViewModel category) =>
            ShouldShowUnder(GetBusinessActivityModel(activityModel, null), category);

        /// <summary>
        /// Whitespace and case are ignored when detecting a repeat: after "Log message", entering
        /// "logmessage" returns early and keeps the earlier search text.
        /// </summary>
        private void StartSearch(string searchString)
        {
            _searchStringWithoutSpaces = searchString.StripWhitespaces();

            if (string.Compare(_previousSearch, _searchStringWithoutSpaces, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return;
            }
            _previousSearch = _searchStringWithoutSpaces;
            _searchString = searchString;
            ApplyFilters();
        }

        /// <summary>
        /// A blank search matches with weight 0. Otherwise five field/query pairs go to
        /// FuzzySearch, which also sets the weight used for ordering: name with and without spaces,
        /// the category's display name, the description and the search class name.
        /// </summary>
        private bool HasFuzzyMatch(BusinessActivityModel model, string searchString, string searchStringWithoutSpaces, string categoryId, out double weight, SearchOptions searchOptions = SearchOptions.MatchAnyNGram)
        {
            weight = 0;

            if (string.IsNullOrWhiteSpace(searchString))
            {
                return true;
            }
 
            return FuzzySearch.HasFuzzyMatch(
                new[]
                {
                    (model.Name, searchString, true),
                    (model.Name.StripWhitespaces(), searchStringWithoutSpaces, true),
                    (GetCategoryName(categoryId), searchString, true),
                    (model.Description, searchString, false),
                    (model.SearchClassName, searchString.StripWhitespaces(),false)
                },
                out weight,
                searchOptions,
                0.89,
                0.8);
        }

        /// <summary>
        /// Returns the Name of the first entry, in Categories order, whose non-blank FilterString
        /// occurs in the id; returns null when the id is blank or nothing matches.
        /// </summary>
        private string GetCategoryName(string categoryId)
        {
            if (string.IsNullOrWhiteSpace(categoryId))
            {
                return null;
            }
            return Categories.FirstOrDefault(c => !string.IsNullOrWhiteSpace(c.FilterString) && categoryId.IndexOf(c.FilterString, StringComparison.OrdinalIgnoreCase) > -1)?.Name;
        }

        private void ActivityLoaderService_ActivitiesChanged(object sender, IReadOnlyCollection<ActivityModel> items)
        {
            UpdateToolboxTreeView();
        }

        /// <summary>
        /// An activity whose CategoryPath is null or matches neither Common nor any package
        /// category gets Common if its namespace contains "Statements", and Other otherwise.
        /// </summary>
        private BusinessActivityModel GetBusinessActivityModel(ActivityModel am, string id)
        {
            var activityCategory = am.CategoryPath;
            if (activityCategory == null || IsUnknownCategory(activityCategory))
            {
                if (am.NamespaceString.IndexOf("Statements", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    activityCategory = LocalizationResources.strings.BusinessToolbox_CommonFilterName;
                }
                else
                {
                    activityCategory = LocalizationResources.strings.BusinessToolbox_OtherFilterName;
                }
            }
            return new BusinessActivityModel
            {
                ClassName = am.ClassName,
                SearchClassName = am.SearchClassName,
                Icon = am.Icon,
                Name = am.Name,
                Description = am.Description,
                Category = activityCategory,
                Id = id
            };
        }

        /// <summary>
        /// Case-insensitive substring check against the Common filter string and against each
        /// package category whose FilterString is not null.
        /// </summary>
        private bool IsUnknownCategory(string activityCategory)
        {
            if (activityCategory.IndexOf(CommonActivitiesCategory.FilterString, StringComparison.OrdinalIgnoreCase) > -1)
            {
                return false;
            }
            foreach (var category in CategoriesFromPackages)
            {
                if (category.FilterString != null
                    && activityCategory.IndexOf(category.FilterString, StringComparison.OrdinalIgnoreCase) > -1)
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// UpdateCategories runs first because classifying each activity depends on the refreshed
        /// package categories.
        /// </summary>
        private void UpdateToolboxTreeView()
        {
            UpdateCategories();

            FilteredChildren.Clear();

            BusinessRootNodeModel resources = new BusinessRootNodeModel
            {
                Key = BusinessRootNodeModelKey.Resources,
                Name = LocalizationResources.strings.BusinessToolbox_ResourcesRootName
            };

            BusinessRootNodeModel actions = new BusinessRootNodeModel
            {
                Key = BusinessRootNodeModelKey.Actions,
                Name = LocalizationResources.strings.BusinessToolbox_ActionsRootName
            };

            // Each activity's index in this array becomes its Id, as a string.
            var activities = _activityLoaderService.GetActivities().ToArray();

            for (var i = 0; i < activities.Length; i++)
            {
                if (activities[i].IsResource)
                {
                    resources.Children.Add(GetBusinessActivityModel(activities[i], i.ToString()));
                }
                else
                {
                    actions.Children.Add(GetBusinessActivityModel(activities[i], i.ToString()));
                }
            }
            
            FilteredChildren.Add(resources);
            FilteredChildren.Add(actions);
            // Reapplies the current search or category to the newly built nodes.
            ApplyFilters();
        }

        /// <summary>
        /// Clearing _previousSearch lets the next StartSearch run even with the same text. Setting
        /// SearchString through the property notifies the view.
        /// </summary>
        private void ClearSearch()
        {
            _previousSearch = "";
            _searchStringWithoutSpaces = "";
            SearchString = "";
        }
    }
}
