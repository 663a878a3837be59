using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.API.Enums;

namespace UiPath.Semantic.Activities.Services;

/// <summary>
/// Matches a source schema to a destination schema. Saved mappings are applied as they are; otherwise a matching
/// that the request brings, one that the schemas imply, or the server's prediction is used. The user is asked to
/// confirm it (the request's callback shows the mapper) when the request always wants the mapper, or by default when
/// the matching pastes nothing; never when the request skips the mapper.
/// </summary>
internal class MatchingService : IMatchingService
{
    private readonly ISchemaMatchingService _schemaMatchingService;
    private readonly ISchemaElementValueTransformer _valueTransformer;

    public MatchingService(ISchemaMatchingService schemaMatchingService, ISchemaElementValueTransformer valueTransformer)
    {
        _schemaMatchingService = schemaMatchingService;
        _valueTransformer = valueTransformer;
    }

    /// <summary>
    /// The saved mappings that still find their source (by identifier, else by query) and their target, with the
    /// saved transformation and date format; disabled ones are left out.
    /// </summary>
    public SchemaMatching MatchSchemas(Schema sourceSchema, Schema targetSchema, SchemaElementMapping[] mappings)
    {
        var sourceElements = sourceSchema.GetAll().ToArray();
        var targetElements = targetSchema.GetAll().ToArray();
        var matched = new List<SchemaMatchingElement>();
        foreach (var mapping in (mappings ?? Array.Empty<SchemaElementMapping>()).Where(m => !m.IsDisabled))
        {
            var source = sourceElements.FirstOrDefault(e => e.GetIdentifier() == mapping.Source)
                ?? sourceElements.FirstOrDefault(e => mapping.Query != null && string.Equals(e.GetQuery(), mapping.Query, StringComparison.OrdinalIgnoreCase));
            var target = targetElements.FirstOrDefault(e => e.GetIdentifier() == mapping.Target);
            if (source == null || target == null)
            {
                continue;
            }

            if (mapping.Transformation != null || mapping.DateFormat != null)
            {
                source = source.Clone(transformation: mapping.Transformation ?? source.Transformation, dateFormat: mapping.DateFormat ?? source.DateFormat);
            }

            matched.Add(new SchemaMatchingElement { SourceElement = source, TargetElement = target });
        }

        return new SchemaMatching
        {
            SourceSchema = sourceSchema,
            TargetSchema = targetSchema,
            Mappings = matched.ToArray(),
            Origin = SchemaMatchingOrigin.Cached
        };
    }

    public async Task<SchemaMatchingResult> MatchSchemasAsync(MatchSchemaRequest request, CancellationToken token)
    {
        SchemaMatching predicted;
        if (request.SchemaMatching != null)
        {
            predicted = request.SchemaMatching;
        }
        else if (!_schemaMatchingService.TryInferSchemaMatching(request.SourceSchema, request.DestinationSchema, out predicted))
        {
            predicted = await _schemaMatchingService.GetSchemaMatchingAsync(request.SourceSchema, request.DestinationSchema, _valueTransformer, token);
        }

        var isConfirmationRequested = request.MapperBehavior switch
        {
            PasteOperationMapperBehavior.Always => true,
            PasteOperationMapperBehavior.SkipMapping => false,
            _ => predicted?.Mappings?.Any(m => m.SourceElement != null && m.TargetElement != null) != true
        };

        if (isConfirmationRequested)
        {
            request.ProcessUserConfirmation?.Invoke(predicted);
        }

        return new SchemaMatchingResult(predicted, isConfirmationRequested ? null : predicted)
        {
            IsUserConfirmationRequested = isConfirmationRequested
        };
    }
}
