/*
 * Builds the activities toolbox tree shown in business mode. That tree has a business root,
 * holding a resources category plus the categorized activities, and an optional developer root.
 * UpdateTree rebuilds the whole tree from the inherited _items each time. Activities first pass
 * through a flag remap that moves listed types between business and development. They then pass
 * through a category remap that rewrites category paths by type full name, with a further override
 * when the loaded system activities assembly is older than the threshold version. The developer
 * root and its menu button both depend on a governance setting read once at construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UiPath.Shared;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.App;
using UiPath.Studio.App.Collections;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Desktop.TreeNodes.Models;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Governance;
using UiPath.Studio.Plugin.Workflow.Project.Services;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Excel;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Triggers;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;

namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    internal sealed class BusinessToolboxViewModel : ToolboxControlViewModel
    {
        /// <summary>
        /// Icon key given to the developer root view model together with the icon service, so that
        /// root shows a warning icon.
        /// </summary>
        private const string WarningIconKey = "WarningIcon";
        /// <summary>
        /// Reassigned on every AddResourcesModel call and matched by reference in
        /// ExpandResourcesNode, so it must be set before that search runs.
        /// </summary>
        private CategoryModel _resourcesCategory;
        private readonly ISettingsServiceWrapper _activitiesManagerSettingsService;
        /// <summary>
        /// When false, this hides both the developer menu button and the developer root, whatever
        /// the user's filter option says.
        /// </summary>
        private readonly bool _allowShowDeveloperFromGovernance;

        /// <summary>
        /// Compared with the system activities assembly version. Version(21, 5) has undefined build
        /// and revision, so 21.4.9 and 20.10.0 count as older while 21.5.0 and 21.6.0 do not.
        /// </summary>
        private readonly Version _thresholdStystemVersion = new Version(21, 5);
        /// <summary>
        /// Keyed by Type.FullName, so generic type definitions carry their arity, as in Switch`1.
        /// Each value holds the category an activity is expected to have and the category it moves
        /// to; the move only happens when the current path is null or equals Old. The localized
        /// parts are read when the instance is created.
        /// </summary>
        private readonly Dictionary<string, (string Old, string New)> _categoryRemapping = new Dictionary<string, (string, string)>()
        {
            {"UiPath.CSV.Activities.AppendCsvFile", ("App Integration.CSV", "Business.Excel") },
            {"UiPath.CSV.Activities.ReadCsvFile", ("App Integration.CSV", "Business.Excel") },
            {"UiPath.CSV.Activities.WriteCsvFile", ("App Integration.CSV", "Business.Excel") },

            {"UiPath.Word.Activities.WordInsertHyperlink", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordAddImage", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordAppendText", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordInsertDataTable", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordPasteFromClipboard", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordReadText", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordReplacePicture", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordReplaceText", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordSaveAs", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordExportToPdf", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordSetBookmarkContent", ("App Integration.Word", "Business.Word") },
            {"UiPath.Word.Activities.WordApplicationScope", ("App Integration.Word", "Business.Word") },

            {"UiPath.Core.Activities.Design.GetAttributeFactory", ("UI Automation.Element.Attribute", "Business.UI Automation") },

            { "System.Activities.Statements.WriteLine",   ("Programming", LocalizationResources.strings.CommonPropertiesCategoryName) },

            { "System.Activities.Statements.DelayFactory",   ("Workflow", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },
            { "System.Activities.Statements.Sequence",       ("Workflow.Control", LocalizationResources.strings.CommonPropertiesCategoryName) },

            { "System.Activities.Statements.If",             ("Workflow.Control", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },
            { "System.Activities.Statements.IfFactory",      ("Workflow", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },

            { "System.Activities.Statements.Assign",         ("Workflow.Control", LocalizationResources.strings.CommonPropertiesCategoryName) },
            { "System.Activities.Statements.Switch`1",       ("Workflow.Control", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },

            { "UiPath.Core.Activities.RepeatNumberOfTimesX", ("Workflow", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },
            { "UiPath.Core.Activities.Continue",             ("Workflow", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },
            { "UiPath.Core.Activities.Break",                ("Workflow", $"{LocalizationResources.strings.CommonPropertiesCategoryName}.{LocalizationResources.strings.CategoryControl}") },
            { "UiPath.Core.Activities.ForEachRow",           ("Workflow", $"{LocalizationResources.strings.DataPropertiesCategoryName}.{LocalizationResources.strings.CategoryDataTable}") },
        };

        // these are changed in system activities 21.6.0 but stay in the same category on System Activities < 21.6.0
        private readonly Dictionary<string, string> _system216ActivitiesRemap = new Dictionary<string, string>()
        {
            { "System.Activities.Statements.WriteLine",   $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },

            { "System.Activities.Statements.DelayFactory",   $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },
            { "System.Activities.Statements.Sequence",       $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },

            { "System.Activities.Statements.If",             $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },
            { "System.Activities.Statements.IfFactory",      $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },

            { "System.Activities.Statements.Assign",         $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },
            { "System.Activities.Statements.Switch`1",       $"{LocalizationResources.strings.General_BusinessCategoryName}.{LocalizationResources.strings.CommonPropertiesCategoryName}" },
        };

        /// <summary>
        /// Values deconstruct as (business, development). An entry of (false, true) takes the
        /// activity out of the business tree and puts it under the developer root.
        /// </summary>
        private readonly Dictionary<string, (bool, bool)> _businessDevelopmentFlagsRemap = new Dictionary<string, (bool, bool)>()
        {
            {"UiPath.Core.Activities.InvokeProcess", (false, true) },
        };

        /// <summary>
        /// The settings wrapper passed as expressionEditorResizeService is also the source of the
        /// activities manager settings, and it is kept for that purpose.
        /// </summary>
        public BusinessToolboxViewModel(
            IActivityLoaderService activityService,
            IToolboxWindowService toolboxWindowService,
            IFavoriteActivitiesService favoriteActivitiesService,
            IRecentActivitiesService recentActivitiesService,
            Func<ToolboxControlViewModel, IDiscoveredNodeViewModelBuilder> discoveredNodeViewModelBuilderFactory,
            ITypeCacheService typeCacheService,
            ISimpleMessageBoxService messageBoxService,
            ICommandFactory commandFactory,
            IDispatcherService dispatcherService,
            ISettingsServiceWrapper expressionEditorResizeService,
            ActivityViewModel.Factory activityViewModelFactory,
            ITelemetryProvider telemetryProvider,
            Func<IProjectWrapper> projectService,
            IExcelService excelService,
            IResourceIconsService iconsService,
            IModernFilterService filterService,
            IRefactoringsService refactoringsService,
            IActivitiesRegistrationService activitiesRegistrationService,
            ITriggerService triggerService) : base(activityService, toolboxWindowService, favoriteActivitiesService,
                                                                                      recentActivitiesService, discoveredNodeViewModelBuilderFactory, typeCacheService,
                                                                                      messageBoxService, commandFactory, dispatcherService, expressionEditorResizeService,
                                                                                      activityViewModelFactory, telemetryProvider, projectService,
                                                                                      excelService, filterService, refactoringsService, iconsService,
                                                                                      activitiesRegistrationService, triggerService)
        {
            _activitiesManagerSettingsService = expressionEditorResizeService;
            // When GetActivitiesManagerSettings returns null, the ?. and ?? yield true, so the
            // developer option stays available unless the settings turn it off.
            _allowShowDeveloperFromGovernance = _activitiesManagerSettingsService.GetActivitiesManagerSettings()?.AllowShowDeveloper ?? true;
            InitializeBusinessOptions();
            // Must run after the governance flag is read, because the menu options copy that flag
            // into ShowDeveloperButton.
            HideMenuOptions();
        }

        private void InitializeBusinessOptions()
        {
            FilterOptions.ShowCategories = true;
            FilterOptions.SearchByDescription = true;
        }

        private void HideMenuOptions()
        {
            // Assigns a whole new options object, so only these flags apply. Meanwhile
            // InitializeBusinessOptions keeps categories and search by description switched on.
            MenuOptions = new ToolBoxMenuOptions
            {
                ShowCategoriesButton = true,
                ShowBusinessButton = false,
                ShowGroupByPackageButton = true,
                ShowSearchByDescriptionButton = false,
                ShowDeveloperButton = _allowShowDeveloperFromGovernance
            };
            ShowModernButton = false;
            ShowClassicButton = false;
        }

        protected override void UpdateTree()
        {
            // With no loaded items the method returns before clearing, so the tree already shown
            // stays as it was.
            if (_items == null || _items.Count == 0)
            {
                return;
            }
            TreeItems.Clear();

            // Root nodes go into TreeItems in this order: favorites, recents, business, developer,
            // discovered. Favorites and recents are refreshed from _items only after every root
            // exists.
            AddFavorites();
            AddRecents();
            AddBusinessNode();
            AddDevelopmentNodeIfNeeded();
            AddDiscoveredNodeIfNeeded();
            UpdateFavorites(_items);
            UpdateRecents(_items);

            // Visibility and expansion are handled last, once every root node is in TreeItems.
            UpdateRootNodesVisibility();
            ExpandNodes(1, x => x == _favoritesVM);
        }

        protected override IEnumerable<ActivityModel> GetAllowedActivities()
        {
            // Only root nodes that are AvailableViewModel or DeveloperViewModel are searched. The
            // as cast then drops every returned node whose model is not an ActivityModel, such as
            // categories.
            return TreeItems
                .Where(node => node is AvailableViewModel || node is DeveloperViewModel)
                .SelectMany(n => n.GetAllChildren())
                .Select(vm => vm.Model as ActivityModel)
                .Where(am => am != null);
        }

        private void AddBusinessNode()
        {
            // The resources category joins the model before the view model is built, so the
            // depth-first sync creates its nodes too. This also sets _resourcesCategory before
            // ExpandResourcesNode looks for it.
            var activitiesRootModel = BuildActivitiesModel();
            AddResourcesModel(activitiesRootModel);

            var activitiesViewModel = BuildActivitiesViewModel(activitiesRootModel);
            ExpandResourcesNode(activitiesViewModel);

            TreeItems.Add(activitiesViewModel);
        }

        private AvailableViewModel BuildActivitiesViewModel(CategoryModel activitiesRootModel)
        {
            // The view model starts with a placeholder category named after the business root,
            // then takes the generated tree as its model. It is also stored in the inherited
            // _availableNodeViewModel field.
            var availableViewModel =
            new AvailableViewModel(new CategoryModel(LocalizationResources.strings.BusinessRootCategoryName, null), this);
            _availableNodeViewModel = availableViewModel;
            availableViewModel.Model = activitiesRootModel;

            availableViewModel.SyncChildrenDepthFirst(CreateNode);
            // Categories left without children after the sync are pruned. With no resource
            // activities this removes the resources category, and ExpandResourcesNode then finds
            // nothing.
            availableViewModel.RemoveChildren(vm => vm.Model is CategoryModel && vm.Children.Count == 0);
            return availableViewModel;
        }

        private CategoryModel BuildActivitiesModel()
        {
            // The filter reduces to IsBusiness || !IsDevelopment: business activities and those
            // with neither flag go here, while development-only ones go to the developer root, so
            // the two sets never overlap. Example: InvokeProcess is remapped to (false, true) and
            // is left out.
            var targetActivities = RemapBusinessDevelopmentFlags(_items).Where(x => x.IsBusiness || (!x.IsBusiness && !x.IsDevelopment));
            // The predicate admits everything because filtering is already done above. Grouping by
            // package and showing categories follow the current filter options.
            return ActivityTreeBuilder.GenerateDefaultTree(
                RemapCategories(targetActivities),
                x => true,
                FilterOptions.GroupByPackages, FilterOptions.ShowCategories);
        }

        private void ExpandResourcesNode(AvailableViewModel activitiesViewModel)
        {
            // Matches by reference against the category built in AddResourcesModel. Each step is
            // null-conditional, so a missing view model or resources node leaves nothing expanded.
            var resourcesNode = activitiesViewModel?.Children?.FirstOrDefault(x => x.Model == _resourcesCategory);
            if(resourcesNode != null)
            {
                resourcesNode.IsExpanded = true;
            }
        }

        private void AddResourcesModel(CategoryModel activitiesRootModel)
        {
            // A fresh category with Order 0 is built on every rebuild. Its activities are picked
            // only by IsResource, with no check of business or development flags.
            _resourcesCategory = new CategoryModel(LocalizationResources.strings.General_BusinessResourcesCategoryName, null) { Order = 0 };
            foreach (var activity in _items.Where(x => x.IsResource))
            {
                _resourcesCategory.AddChild(activity);
            }
            activitiesRootModel.AddChild(_resourcesCategory);
        }

        private void AddDevelopmentNodeIfNeeded()
        {
            // Both the user's filter option and the governance setting must allow the developer
            // root; otherwise nothing is added.
            if (!FilterOptions.ShowDeveloper || !_allowShowDeveloperFromGovernance)
            {
                return;
            }
            var developerRootModel = new CategoryModel(LocalizationResources.strings.DeveloperCategoryName, null);
            // IsDevelopment && !IsBusiness is the exact complement of the business filter, so no
            // activity appears in both generated trees.
            var developmentActivities = RemapBusinessDevelopmentFlags(_items)
                .Where(a => a.IsDevelopment && !a.IsBusiness);
            // As with the business root, the placeholder model is replaced by the generated tree,
            // and empty categories are pruned after the sync.
            var developerViewModel = new DeveloperViewModel(developerRootModel, this, WarningIconKey, _resourceIconsService)
            {
                Tooltip = LocalizationResources.strings.ActivitiesPanel_DeveloperCategory_Warning,
                Model = ActivityTreeBuilder.GenerateDefaultTree(developmentActivities, _ => true, FilterOptions.GroupByPackages, FilterOptions.ShowCategories)
            };
            developerViewModel.SyncChildrenDepthFirst(CreateNode);
            developerViewModel.RemoveChildren(vm => vm.Model is CategoryModel && vm.Children.Count == 0);
            TreeItems.Add(developerViewModel);
        }

        private IEnumerable<ActivityModel> RemapBusinessDevelopmentFlags(IEnumerable<ActivityModel> targetActivities)
        {
            // Lazy iterator: flags change only when the result is enumerated. They are written
            // onto the ActivityModel objects themselves, so the new values stay on the shared
            // _items entries. Reapplying gives the same flags, so repeated enumeration is
            // harmless.
            foreach (var activityModel in targetActivities)
            {
                var activityTypeFullName = activityModel.Type.FullName;
                if (_businessDevelopmentFlagsRemap.ContainsKey(activityTypeFullName))
                {
                    var (businessFlag, developmentFlag) = _businessDevelopmentFlagsRemap[activityTypeFullName];
                    activityModel.IsBusiness = businessFlag;
                    activityModel.IsDevelopment = developmentFlag;
                }
                yield return activityModel;
            }
        }

        private IEnumerable<ActivityModel> RemapCategories(IEnumerable<ActivityModel> targetActivities)
        {
            // Reading the version enumerates targetActivities once before the loop. Because that
            // sequence is the lazy flag remap, the same flags are simply written again.
            bool olderThan216 = ShouldRemapToOldSystemActivities(targetActivities);

            foreach (var activityModel in targetActivities)
            {
                var activityTypeFullName = activityModel.Type.FullName;
                if (_categoryRemapping.ContainsKey(activityTypeFullName))
                {
                    var (oldCategory, newCategory) = _categoryRemapping[activityTypeFullName];
                    // An existing path that differs from the expected old one is kept. Example:
                    // ReadCsvFile under App Integration.CSV moves to Business.Excel, while one
                    // already under another path stays put.
                    if (activityModel.CategoryPath == null || activityModel.CategoryPath == oldCategory)
                    {
                        activityModel.CategoryPath = newCategory;
                    }
                }

                // Applied after the general remap and without checking the current path, so for
                // older system activities it wins. Example: WriteLine first moves from Programming
                // to the common properties category, then is overwritten with the business
                // category name and that category joined by a dot.
                if (olderThan216 && _system216ActivitiesRemap.ContainsKey(activityTypeFullName))
                {
                    activityModel.CategoryPath = _system216ActivitiesRemap[activityTypeFullName];
                }

                yield return activityModel;
            }
        }

        private bool ShouldRemapToOldSystemActivities(IEnumerable<ActivityModel> targetActivities)
        {
            // Only the first activity with a matching AssemblyName is used. When none is loaded,
            // the method returns false and no override is applied.
            var systemActivity = targetActivities.FirstOrDefault(x => x.AssemblyName == "UiPath.System.Activities");
            if (systemActivity == null)
                return false;

            // The version is read from the assembly file at Type.Assembly.Location through
            // AssemblyName.GetAssemblyName.
            var systemVersion = AssemblyName.GetAssemblyName(systemActivity.Type.Assembly.Location).Version;
            return systemVersion.CompareTo(_thresholdStystemVersion) < 0;
        }
    }
}
