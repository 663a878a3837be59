using System.Reflection;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>
/// The syntax languages of the code and expression editors, and the assemblies their IntelliSense
/// knows: adds and removes project assemblies and tells when the published set changes.
/// </summary>
public interface ISyntaxService
{
    /// <summary>The project assemblies that the languages resolve types from.</summary>
    IEnumerable<IBinaryAssembly> ProjectAssemblies { get; }

    /// <summary>Raised when the set of assemblies published to the languages changes.</summary>
    event EventHandler AssemblyPublishedChanged;

    /// <summary>Raised after assemblies were published to the languages.</summary>
    event EventHandler AssemblyPublishedAdded;

    /// <summary>Raised after assemblies were withdrawn from the languages.</summary>
    event EventHandler AssemblyPublishedRemoved;

    Task<ISyntaxLanguage> GetLanguageAsync(ExpressionLanguage language);

    /// <summary>The language, built on first use of the returned value.</summary>
    Lazy<Task<ISyntaxLanguage>> GetLanguageBuilderAsync(ExpressionLanguage language);

    bool IsAssemblyLoaded(string assemblyFullName);

    Task AddAssemblyReferences(IReadOnlyCollection<Assembly> assemblies);

    Task RemoveAssemblyReferences(IReadOnlyCollection<Assembly> assemblies, bool refreshLanguages);
}
