/*
 * Builds tree nodes and action buttons for activities that hold references in the project
 * references tree. CreateTreeNode gives each activity an icon looked up from its fully qualified
 * type name. It also adds a blue-dot or gray-dot badge and a matching tooltip, depending on
 * whether the status is AllValid. EnumerateActions yields a Go To Activity button and, when the
 * activity has content and an Id, an Add To Library button. Both buttons pass the activity as
 * their command parameter to commands built in the constructor, which run NavigateToSource and
 * AddToLibrary.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.DataBaseServer.Shared.Models.JobArgs;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models;
using UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces;
using UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels.Interfaces;
using UiPath.Studio.ObjectBrowser.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services;


namespace UiPath.Studio.ObjectBrowser.ProjectReferences.ViewModels
{
    public class ActivityWithReferenceUiService : IActivityWithReferenceUiService
    {
        private readonly IActivityQueryServiceProxy _activityIconService;
        private readonly IActivityReferenceNavigator _activityReferenceNavigator;
        private readonly IBusyService _busyService;
        private readonly IObjectBrowserDesignerService _designerAddToLibraryService;
        private readonly IResourceIconsService _resourceIconsService;

        /// <summary>
        /// commandFactory is used only to wrap the two handler methods into async commands and is
        /// not kept.
        /// </summary>
        public ActivityWithReferenceUiService(UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
            IObjectBrowserDesignerService designerAddToLibraryService,
            IBusyService busyService,
            IActivityQueryServiceProxy activityIconService,
            IResourceIconsService resourceIconsService,
            IActivityReferenceNavigator activityReferenceNavigator)
        {
            _busyService = busyService;
            _activityIconService = activityIconService;
            _resourceIconsService = resourceIconsService;
            _designerAddToLibraryService = designerAddToLibraryService;
            _activityReferenceNavigator = activityReferenceNavigator;
            // Each command is created once per service instance and shared by every button it
            // produces; the button's CommandParameter supplies the activity.
            NavigateToSourceCommand = commandFactory.CreateTaskCommand<ActivityWithReference>(NavigateToSource);
            AddToLibraryCommand = commandFactory.CreateTaskCommand<ActivityWithReference>(AddToLibrary);
        }

        public IAsyncCommand<ActivityWithReference> AddToLibraryCommand { get; }
        public IAsyncCommand<ActivityWithReference> NavigateToSourceCommand { get; }

        public TreeNodeViewModel<IProjectReferenceModel> CreateTreeNode(ActivityWithReference activity,
            TreeNodeViewModel<IProjectReferenceModel> parent)
        {
            var node = new TreeNodeViewModel<IProjectReferenceModel>(parent, activity, TryGetIcon(activity));
            // Any status other than AllValid gets the gray badge and the no-descriptor tooltip.
            if (activity.Status == ActivityReferenceStatus.AllValid)
            {
                node.Badges.Add(_resourceIconsService.GetDrawingImageFromKey("BlueDotIcon"));
                node.Tooltip = Resources.ProjectReference_ValidActivityTooltip;
            }
            else
            {
                node.Badges.Add(_resourceIconsService.GetDrawingImageFromKey("EmptyGrayDotIcon"));
                node.Tooltip = Resources.ProjectReference_NoDescriptorActivityTooltip;
            }
            return node;
        }

        /// <summary>
        /// Accepts either an ActivityWithReference or an ActivitySupportedContent, in which case
        /// the owning Activity is used; any other item yields no buttons.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IProjectReferenceModel item)
        {
            var activity = item as ActivityWithReference;
            if (activity == null)
            {
                var supportedContentType = item as ActivitySupportedContent;
                activity = supportedContentType?.Activity;
            }

            if (activity == null)
                yield break;

            // Without an activity model there is nothing to navigate to, so not even the Go To
            // Activity button is offered.
            var model = activity.Model?.Activity;
            if (model == null)
                yield break;

            yield return new ButtonDescription
            {
                Command = NavigateToSourceCommand,
                CommandParameter = activity,
                Label = Resources.GoToActivity,
                AutomationId = "ObjectBrowser_GoToActivity",
                IconBrush = _resourceIconsService.GetBrushFromKey("GoToActivityIcon"),
            };

            // AddToLibrary passes the model Id along with the workflow path, so the button needs
            // both. For example, an activity with content but a null Id gets only the Go To
            // Activity button.
            if (activity.HasContent() && model.Id != null)
                yield return new ButtonDescription
                {
                    Command = AddToLibraryCommand,
                    CommandParameter = activity,
                    Label = Resources.AddToLibrary,
                    AutomationId = "ObjectBrowser_AddToLibrary",
                    IconBrush = _resourceIconsService.GetBrushFromKey("ObjectBrowserIcon"),
                };
        }

        internal async Task AddToLibrary(ActivityWithReference activity)
        {
            await _designerAddToLibraryService.AddToLibrary(activity.Workflow.Path, activity.Model.Activity.Id);
        }

        internal async Task NavigateToSource(ActivityWithReference activity)
        {
            // The busy indicator stays up for the whole navigation and is disposed even if
            // navigation throws.
            using (_busyService.Begin(App.Desktop.LocalizationResources.strings.LoadingBusyMessage))
            {
                await _activityReferenceNavigator.NavigateToSourceAsync(activity.Model);
            }
        }

        /// <summary>
        /// Returns null when the type name is null or empty or when the lookup throws. A missing
        /// icon then leaves the node without one instead of stopping it from being built.
        /// </summary>
        private DrawingImage TryGetIcon(ActivityWithReference activity)
        {
            var fullyType = activity.Model.Activity.Type;
            if (string.IsNullOrEmpty(fullyType))
                return null;

            try
            {
                return _activityIconService.GetIconFromFullyType(fullyType);
            }
            catch (Exception e)
            {
                // The exception is traced and swallowed, so control falls through to the null
                // return.
                e.Trace();
            }

            return null;
        }
    }
}
