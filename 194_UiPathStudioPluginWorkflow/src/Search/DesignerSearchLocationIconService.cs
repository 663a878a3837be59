using System.Windows.Media;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Search
{
    /// <summary>
    /// The icons of the designer search location's results: an activity shows its own activity's
    /// icon (asked for by type name where activity types are loaded), a variable the variables
    /// icon, and the rest the location's default activity icon.
    /// </summary>
    internal class DesignerSearchLocationIconService
    {
        private const string DefaultActivityIconKey = "DefaultActivityIcon";
        private const string VariableIconKey = "AssignIcon";

        private readonly IActivityIconService _activityIconService;
        private readonly IResourceIconsService _resourceIconsService;

        public DesignerSearchLocationIconService(IActivityIconService activityIconService, IResourceIconsService resourceIconsService)
        {
            _activityIconService = activityIconService;
            _resourceIconsService = resourceIconsService;
        }

        public DrawingImage GetIcon(SearchResult searchResult)
        {
            switch (searchResult?.Id)
            {
                case DesignerActivitySearchResultId activityId when !string.IsNullOrEmpty(activityId.ActivityTypeName):
                    var activityIcon = _activityIconService?.GetIcon(activityId.ActivityTypeName);
                    return activityIcon != null
                        ? CrossDomainImageHelper.FromCrossDomainData(activityIcon)
                        : _resourceIconsService?.GetDrawingImageFromKey(DefaultActivityIconKey);
                case DesignerVariableSearchResultId _:
                    return _resourceIconsService?.GetDrawingImageFromKey(VariableIconKey);
                default:
                    return _resourceIconsService?.GetDrawingImageFromKey(DefaultActivityIconKey);
            }
        }
    }
}
