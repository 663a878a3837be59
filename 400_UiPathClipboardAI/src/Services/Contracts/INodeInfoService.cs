/*
 * Asynchronously resolves a file path string for a UI automation node; the supplied token can
 * cancel it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface INodeInfoService
    {
        Task<string> GetNodeFilePathAsync(IUiNodeX node, CancellationToken token);
    }
}
