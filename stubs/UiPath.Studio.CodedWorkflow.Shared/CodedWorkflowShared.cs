// Stand-in for the coded workflows' shared contracts: a coded workflow's entry point as read from its source
// (file, class and method), the context of the semantic model that resolves its types, and the provider that
// adds the semantic type information to entry points.
using System.Threading.Tasks;
using UiPath.Studio.CodedWorkflow.Shared.Models;

namespace UiPath.Studio.CodedWorkflow.Shared.Models
{
    /// <summary>The entry point of a coded workflow as read from its source.</summary>
    public interface ICodedWorkflowWithEntryPoint
    {
        string FilePath { get; }

        string ClassName { get; }

        string ClassNamespace { get; }

        string MethodName { get; }
    }

    /// <summary>The semantic model (compilation) that a provider resolves the entry points' types in; null for its own.</summary>
    public class SemanticModelContext
    {
    }
}

namespace UiPath.Studio.CodedWorkflow.Shared.Interfaces
{
    /// <summary>Adds the semantic model's type information to the entry points read from coded workflows.</summary>
    public interface ISemanticTypeProvider
    {
        Task AddSemanticInfo(ICodedWorkflowWithEntryPoint[] arrayOfEntrypoints, SemanticModelContext modelContext = null);
    }
}
