/*
 * Reads Studio Web launch arguments from a URI's query string into Arguments. Each ParseArgs call
 * replaces the whole previous value.
 */
using System;
using System.Web;

using UiPath.Studio.Shell.Services.Interfaces;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    public sealed class StudioWebParseService : IStudioWebParseService, IParseArgumentsHandler<StudioWebArgs>
    {
        public StudioWebArgs Arguments { get; set; }

        public void ParseArgs(Uri argsUri)
        {
            var query = HttpUtility.ParseQueryString(argsUri.Query);
            // Missing or malformed values fall back to defaults: convertToWindows becomes false
            // and positionIndex becomes 0, because TryParse sets its out value on failure.
            bool.TryParse(query.Get("convertToWindows"), out var convertToWindows);
            int.TryParse(query.Get("positionIndex"), out var positionIndex);

            // Keys missing from the query come back as null from NameValueCollection.Get.
            Arguments = new StudioWebArgs
            {
                ProjectId = query.Get("projectId"),
                ProjectUrl = query.Get("projectUrl"),
                ProjectName = query.Get("projectName"),
                SapContextTenantKey = query.Get("sapContextTenantKey"),

                ConvertToWindows = convertToWindows,
                NewPackageName = query.Get("packageName"),
                NewPackageVersion = query.Get("packageVersion"),
                SelectedWorkflowRelativePath = query.Get("workflowPath"),
                AddedActivityFullyQualifiedName = query.Get("activityType"),
                InsertParentIdRef = query.Get("positionParentIdRef"),
                InsertPositionIndex = positionIndex,
            };
        }
    }
}
