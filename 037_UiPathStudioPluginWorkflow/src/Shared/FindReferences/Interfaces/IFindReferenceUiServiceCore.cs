using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.FindReferences.Interfaces
{
    /// <summary>
    /// The references panel of the studio: runs a query (cancelled when another starts) and shows
    /// its results.
    /// </summary>
    public interface IFindReferenceUiServiceCore
    {
        Task ExecuteQueryAndDisplayResults(Func<CancellationToken, Task<DisplayReferenceResultsArgs>> query);
    }
}
