using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.FindReferences.Models;
using UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Models;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces
{
    /// <summary>
    /// Finds where an activity type, a variable or an argument is used in the project: the results
    /// by the path of the file that holds them.
    /// </summary>
    public interface IReferencesResolverService
    {
        Task<IDictionary<string, IReadOnlyCollection<IVariableReferenceResult>>> FindActivityReferencesAsync(string className, CancellationToken ct);

        Task<IDictionary<string, IReadOnlyCollection<IVariableReferenceResult>>> FindVariableReferencesAsync(SearchableVariableModel model, CancellationToken ct);

        Task<IDictionary<string, IReadOnlyCollection<IVariableReferenceResult>>> FindArgumentReferencesAsync(SearchableArgumentModel model, CancellationToken ct);
    }
}
