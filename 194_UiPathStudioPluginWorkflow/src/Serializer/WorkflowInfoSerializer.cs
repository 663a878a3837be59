using System.Activities;
using System.IO;
using System.Xaml;
using Newtonsoft.Json;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Serializer
{
    /// <summary>
    /// The information of one workflow file: its arguments as the workflow declares them (the open
    /// designer's, else the file's), and the information set on it, written to the file's .json
    /// metadata (the workflow's path plus ".json") by Save.
    /// </summary>
    internal sealed class WorkflowInfoSerializer : IWorkflowInfoSerializer
    {
        private WorkflowInformation _information;

        public WorkflowInfoSerializer(string filePath, IWorkflowDesigner designer = null)
        {
            FilePath = filePath;
            Designer = designer;
        }

        public string FilePath { get; }

        public IWorkflowDesigner Designer { get; }

        /// <summary>The information set last; else the workflow's arguments (no other information).</summary>
        public WorkflowInformation GetWorkflowInformation()
            => _information ?? new WorkflowInformation { Arguments = ReadArguments(GetActivityBuilder()) };

        public void SetWorkflowInformation(WorkflowInformation info) => _information = info;

        public void Save()
        {
            var json = JsonParser.SerializeObject(GetWorkflowInformation(), TypeNameHandling.Auto, Formatting.Indented, NullValueHandling.Include);
            File.WriteAllText(FilePath + ".json", json);
        }

        private ActivityBuilder GetActivityBuilder()
        {
            if (Designer != null)
            {
                return Designer.GetRootModelItem()?.GetCurrentValue() as ActivityBuilder;
            }

            if (!File.Exists(FilePath))
            {
                return null;
            }

            using var xamlReader = new XamlXmlReader(FilePath);
            using var builderReader = System.Activities.XamlIntegration.ActivityXamlServices.CreateBuilderReader(xamlReader);
            return XamlServices.Load(builderReader) as ActivityBuilder;
        }

        /// <summary>The in, out and in/out arguments the workflow declares, with the types they carry.</summary>
        private static List<ArgumentInformation> ReadArguments(ActivityBuilder builder)
        {
            var arguments = new List<ArgumentInformation>();
            foreach (var property in builder?.Properties ?? Enumerable.Empty<DynamicActivityProperty>())
            {
                var type = property.Type;
                if (type == null || !type.IsGenericType || !typeof(Argument).IsAssignableFrom(type))
                {
                    continue;
                }

                var definition = type.GetGenericTypeDefinition();
                arguments.Add(new ArgumentInformation
                {
                    Name = property.Name,
                    Type = type.GetGenericArguments()[0],
                    Direction = definition == typeof(OutArgument<>) ? ArgumentDirection.Out
                        : definition == typeof(InOutArgument<>) ? ArgumentDirection.InOut
                        : ArgumentDirection.In,
                });
            }

            return arguments;
        }
    }

    /// <summary>Makes the information serializer of an open designer's workflow, or of a workflow file.</summary>
    public sealed class WorkflowInfoSerializerFactory : IWorkflowInfoSerializerFactory
    {
        public IWorkflowInfoSerializer Create(IWorkflowDesigner designer) => new WorkflowInfoSerializer(designer.FilePath, designer);

        public IWorkflowInfoSerializer Create(string fileName) => new WorkflowInfoSerializer(fileName);
    }
}
