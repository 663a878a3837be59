/*
 * Runs auto-recovery for a DOM request and returns the schema matching elements it produces.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMAutoRecoveryService
    {
        Task<SchemaMatchingElement[]> RunAutoRecoveryAsync(DOMAutoRecoveryRequest request, CancellationToken token);
    }
}
