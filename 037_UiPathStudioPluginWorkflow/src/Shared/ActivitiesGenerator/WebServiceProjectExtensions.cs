using System.IO;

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
    }
}
