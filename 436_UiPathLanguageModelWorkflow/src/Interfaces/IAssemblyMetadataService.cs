/*
 * Declares an internal contract that supplies Roslyn metadata references, in-scope namespaces and
 * assembly scopes for workflow deserialization.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.CodeAnalysis;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Interfaces;

internal interface IAssemblyMetadataService
{
    IEnumerable<MetadataReference> GetAssemblyReferences(IEnumerable<Assembly> requiredAssemblies);
    IEnumerable<string> GetCurrentScopeNamespaces(WorkflowDeserializerContext context);
    /// <summary>
    /// Relates an activity type to the given target namespaces and returns the result as an
    /// AssemblyScope.
    /// </summary>
    AssemblyScope GetAssemblyScope(Type activityType, IEnumerable<string> targetNamespaces);
}
