/*
 * Builds a Schema from an AmazonTextractRequest; the token cancels the call.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IAmazonTextractService
    {
        Task<Schema> GetSchemaAsync(AmazonTextractRequest request, CancellationToken token);
    }
}
