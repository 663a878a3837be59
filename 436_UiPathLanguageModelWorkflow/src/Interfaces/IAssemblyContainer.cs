using System.Reflection;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>
/// Supplies the assemblies used for type lookup.
/// </summary>
public interface IAssemblyContainer
{
    IReadOnlyCollection<Assembly> GetAssemblies();

    /// <summary>
    /// References of assemblies that exist only in memory (such as generated types), by assembly
    /// name; a container without any gives none.
    /// </summary>
    IEnumerable<MetadataReferenceDetails> GetMetadataReferences() => Array.Empty<MetadataReferenceDetails>();
}
