/*
 * Internal contract that exposes the available assemblies and a string-keyed map of dynamic Roslyn
 * metadata references.
 */
using System.Reflection;
using Microsoft.CodeAnalysis;
using System.Collections.Generic;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IAssemblyRetriever
{
    IReadOnlyCollection<Assembly> GetAssemblies();

    IReadOnlyDictionary<string, MetadataReference> GetDynamicMetadataReferences();
}
