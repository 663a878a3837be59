/*
 * Turns a DocumentUnderstandingRequest into a Schema; the token cancels the call.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDocumentUnderstandingService
    {
        Task<Schema> GetSchemaAsync(DocumentUnderstandingRequest request, CancellationToken token);
    }
}
