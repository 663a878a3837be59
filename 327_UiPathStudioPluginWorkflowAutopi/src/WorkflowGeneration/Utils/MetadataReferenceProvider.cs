/*
 * Gives Roslyn a metadata reference for an assembly by asking MetadataHelper with the assembly's
 * full name, and on any exception builds one from the assembly's file location instead.
 */
using System.Reflection;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowGeneration.Utils;
internal class MetadataReferenceProvider : IMetadataReferenceProvider
{
    public MetadataReference GetMetadataReference(Assembly assembly)
    {
        try
        {
            return MetadataHelper.GetMetadataReference(assembly.FullName);
        }
        catch
        {
            return MetadataReference.CreateFromFile(assembly.Location);
        }
    }
}
