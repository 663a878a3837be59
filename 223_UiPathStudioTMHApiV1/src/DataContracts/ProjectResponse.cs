/*
 * Project search result. Key is read from "project_prefix" and is copied as-is by ToProject.
 */
namespace UiPath.Studio.TMHApi.V1.DataContracts
{
    using Newtonsoft.Json;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class ProjectResponse
    {
        public string Id { get; set; }

        [JsonProperty("project_prefix")]
        public string Key { get; set; }

        public string Name { get; set; }
    }
}
