using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Interfaces;

/// <summary>
/// Supplies the assemblies used for type lookup.
/// </summary>
public interface IAssemblyContainer
{
    IReadOnlyCollection<Assembly> GetAssemblies();
}
