/*
 * Applies a schema execution request through the UI driver; it returns no result.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IExecuteSchemaWithDriverService
    {
        Task ApplyAsync(ExecuteSchemaRequest request, CancellationToken token);
    }
}
