using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// The mappings of one source row of a schema matching, with the row's values.
/// </summary>
internal interface ISchemaMatchingRowsService
{
    Task<SchemaMatchingElement[]> GetRowAsync(GetRowRequest request, CancellationToken token);
}
