using UiPath.Studio.Activities.Api.ObjectLibrary;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ActivitiesApi
{
    /// <summary>
    /// The object library as the activities API hands it to activity packages in the workflow domain: over the
    /// workflow domain's object browser service, none where the object browser is turned off.
    /// </summary>
    public class LibraryServiceApi : ILibraryService
    {
        private readonly IObjectBrowserWorkflowService _objectBrowserService;

        public LibraryServiceApi(IObjectBrowserWorkflowService objectBrowserService)
        {
            _objectBrowserService = objectBrowserService;
        }
    }
}
