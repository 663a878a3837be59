using System.Activities;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>The namespaces and assemblies that workflows import.</summary>
public interface IWorkflowImportReferenceService
{
    /// <summary>The imports that every new workflow gets.</summary>
    IEnumerable<ImportReference> DefaultImportReferences { get; }

    /// <summary>Adds to the workflow the references of the assemblies loaded in the workflow domain that its expressions need.</summary>
    void AddAssemblyReferencesFromAppDomain(DynamicActivity activity);
}
