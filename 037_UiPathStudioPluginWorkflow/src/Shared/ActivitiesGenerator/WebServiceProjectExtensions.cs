using System;
using System.IO;
using System.Linq;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.ActivitiesGenerator
{
    public static class WebServiceProjectExtensions
    {
        /// <summary>
        /// The file in the project's folder that describes the web service of the namespace: WebServices/{namespace}.json,
        /// beside the generated assembly's WebServices folder in the local data folder.
        /// </summary>
        public static string GetServiceJsonPath(this IWebServiceFileSystem webServiceFileSystem, string serviceNamespace, string projectDirectory) =>
            Path.Combine(projectDirectory ?? string.Empty, "WebServices", serviceNamespace + ".json");

        /// <summary>
        /// True when no other web service reference of the project (another namespace) points at the same service
        /// (the same unique reference, ignoring case).
        /// </summary>
        public static bool CheckUniqueReference(this IProject project, IWebServiceReference webService) =>
            !(project.ReferencedWebServices ?? Enumerable.Empty<IWebServiceReference>()).Any(other =>
                !ReferenceEquals(other, webService)
                && !string.Equals(other.Namespace, webService.Namespace, StringComparison.Ordinal)
                && string.Equals(other.UniqueReference, webService.UniqueReference, StringComparison.OrdinalIgnoreCase));
    }
}
