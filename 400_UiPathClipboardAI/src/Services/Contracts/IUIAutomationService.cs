/*
 * Runs a data extraction request asynchronously, reporting progress through the callback. The
 * token can cancel it, and it returns an extract data response.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Activities.Design.Client.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUIAutomationService
    {
        Task<IExtractDataResponse> ExtractDataAsync(IExtractDataRequest request, IProgressCallback callback, CancellationToken token);
    }
}
