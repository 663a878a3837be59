/*
 * Pairs the assemblies a workflow uses with the namespace imports it uses.
 */
using System.Reflection;

namespace UiPath.LanguageModel.Workflow.Models;

internal record AssemblyScope(IEnumerable<Assembly> UsedAssemblies, IEnumerable<string> UsedNamespaceImports);
