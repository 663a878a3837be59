/*
 * Asynchronously returns a limitation for a UI automation node as a string; the supplied token can
 * cancel it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface INodeLimitationsService
    {
        Task<string> GetLimitationAsync(IUiNodeX node, CancellationToken token);
    }
}
