using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using UiPath.Project.ProjectData;

namespace UiPath.Project
{
    /// <summary>
    /// A workflow project as its project file (project.json) holds it.
    /// </summary>
    public class WorkflowProject : IWorkflowProject
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsTemplate { get; set; }

        public List<EntryPoint> EntryPoints { get; set; } = new List<EntryPoint>();

        [JsonIgnore]
        public string ProjectDirectory => FilePath == null ? null : System.IO.Path.GetDirectoryName(FilePath);

        public List<ProjectWebServiceData> WebServices { get; set; } = new List<ProjectWebServiceData>();

        [JsonPropertyName("entitiesStores")]
        public List<ProjectEntitiesStoreData> EntitiesStoreList { get; set; } = new List<ProjectEntitiesStoreData>();

        public ProjectArguments Arguments { get; set; }

        public ProjectData.RuntimeOptions RuntimeOptions { get; set; } = new ProjectData.RuntimeOptions();

        public string Main { get; set; }

        public string ExceptionHandlerWorkflow { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public OutputType OutputType { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ExpressionLanguage ExpressionLanguage { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public UiPath.Shared.TargetFramework TargetFramework { get; set; }

        [JsonConverter(typeof(JsonStringEnumConverter))]
        public ProjectProfile ProjectProfile { get; set; }

        public DesignOptions DesignOptions { get; set; } = new DesignOptions();

        public TemplateProjectData TemplateProjectData { get; set; } = new TemplateProjectData();

        public PublishData PublishData { get; set; } = new PublishData();

        public Dictionary<string, string> Dependencies { get; set; } = new Dictionary<string, string>();

        /// <summary>Every dependency is installed again when the project is restored.</summary>
        public bool MustRestoreAllDependencies { get; set; }

        /// <summary>The project file's other values, written back as they were read.</summary>
        [JsonExtensionData]
        public Dictionary<string, System.Text.Json.JsonElement> OtherValues { get; set; }

        /// <summary>The path the project was read from.</summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        /// <summary>Set by the host that opens the project.</summary>
        [JsonIgnore]
        public string ExecutionInstallDirectory { get; set; }

        [JsonIgnore]
        public IReadOnlyCollection<ProjectEntitiesStoreData> EntitiesStores => EntitiesStoreList;

        public void AddEntitiesStore(ProjectEntitiesStoreData store)
        {
            RemoveEntitiesStore(store.ServiceDocument);
            EntitiesStoreList.Add(store);
        }

        public ProjectEntitiesStoreData RemoveEntitiesStore(string serviceDocument)
        {
            var store = EntitiesStoreList.FirstOrDefault(s => s.ServiceDocument == serviceDocument);
            EntitiesStoreList.Remove(store);
            return store;
        }
    }
}
