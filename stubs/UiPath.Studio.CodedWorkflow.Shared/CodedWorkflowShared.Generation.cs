// Stand-in for the coded workflows' shared contracts (continued): the models and services of code generation,
// type definitions and the coded workflows' directories that part 283's project services name.
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.CodedWorkflow.Shared.Enums
{
    /// <summary>The kinds of code files that the project's code generation writes (none is named by the callers here).</summary>
    public enum CodeGenerationType
    {
    }
}

namespace UiPath.Studio.CodedWorkflow.Shared.Models
{
    /// <summary>How the connections' code file is generated.</summary>
    public class GenerateConnectionsOptions
    {
    }

    /// <summary>A type that a coded workflow's argument has, as sent between the processes.</summary>
    public class SerializableTypeModel
    {
    }

    /// <summary>The definition of a type declared in the code files, as text for the code assistants.</summary>
    public class TypeDefinitionModel
    {
        public TypeDefinitionModel(string name, string definition, string filePath, IEnumerable<string> baseTypes, IEnumerable<string> relatedTypes)
        {
            Name = name;
            Definition = definition;
            FilePath = filePath;
            BaseTypes = baseTypes;
            RelatedTypes = relatedTypes;
        }

        public string Name { get; }

        public string Definition { get; }

        public string FilePath { get; }

        public IEnumerable<string> BaseTypes { get; }

        public IEnumerable<string> RelatedTypes { get; }
    }
}

namespace UiPath.Studio.CodedWorkflow.Shared.Interfaces
{
    /// <summary>The project process's endpoint that adds the semantic model's type information to an argument's type.</summary>
    public interface ISemanticArgumentProviderProjectEndpoint
    {
        Task<SerializableTypeModel> AddSemanticInfo(SerializableTypeModel serializableTypeModel);
    }

    /// <summary>Where the coded workflows' generated files go, per project.</summary>
    public interface ICodedWorkflowDirectoryProviderService
    {
        /// <summary>The folder of the design-time build's output for the project at the path.</summary>
        string GetDesignTimeBuildDirectory(string projectPath);
    }
}
