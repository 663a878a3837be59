/*
 * Describes an asynchronous, cancellable search that takes a project's workflows, code source
 * files and packages with their dependencies and returns the packages it finds unused.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver.Models;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.UnusedPackagesResolver;

public interface IUnusedPackagesResolver
{
    Task<List<PackageWithDependencies>> GetUnusedPackages(
        IReadOnlyCollection<IWorkflowModel> workflows,
        IReadOnlyCollection<ICodeSourceFileModel> codeSourceFiles,
        IReadOnlyCollection<PackageWithDependencies> packages,
        CancellationToken cancellationToken);
}
