using Newtonsoft.Json;
using UiPath.Studio.Orchestrator.Desktop.Cloud.Views;

namespace UiPath.Studio.Orchestrator.Desktop.Helpers
{
    public static class OrchestratorResourceHelpers
    {
        /// <summary>
        /// The drag data of a resource: its name and folder path as the JSON of an
        /// <see cref="ActivityCreationResourceData"/>.
        /// </summary>
        public static string SerializeResourceData(string name, string folderPath) =>
            JsonConvert.SerializeObject(new ActivityCreationResourceData { Name = name, FolderPath = folderPath });
    }
}
