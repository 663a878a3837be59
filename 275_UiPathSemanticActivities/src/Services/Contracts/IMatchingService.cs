using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts;

/// <summary>
/// Matches the elements of a source schema to those of a destination schema: from saved mappings, or by
/// prediction with the user's confirmation where the request asks for it.
/// </summary>
internal interface IMatchingService
{
    SchemaMatching MatchSchemas(Schema sourceSchema, Schema targetSchema, SchemaElementMapping[] mappings);

    Task<SchemaMatchingResult> MatchSchemasAsync(MatchSchemaRequest request, CancellationToken token);
}
