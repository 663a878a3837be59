/*
 * Describes an asynchronous, cancellable analysis of one workflow against all referenced
 * assemblies that produces a ReferencesAnalyzeResult.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;

public interface IWorkflowReferencesAnalyzer
{
    Task<ReferencesAnalyzeResult> AnalyzeReferencedAssemblies(IWorkflowModel workflow, IEnumerable<Assembly> allReferencedAssemblies, CancellationToken cancellationToken);
}
