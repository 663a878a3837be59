/*
 * Builds a Schema from indicated element data, or from a source schema and an array of destination
 * strings.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IGPTService
    {
        Task<Schema> GetSchemaAsync(IndicateElementData data, CancellationToken token);

        Task<Schema> GetSchemaAsync(Schema source, string[] destination, CancellationToken token);
    }
}
