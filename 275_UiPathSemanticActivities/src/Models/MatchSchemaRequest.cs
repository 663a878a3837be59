using UiPath.UIAutomationNext.API.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// A request to match a source schema to a destination schema, with the matching found so far, whether the
/// mapper is shown and what to call for the user's confirmation.
/// </summary>
internal class MatchSchemaRequest
{
    public Schema SourceSchema { get; init; }

    public Schema DestinationSchema { get; init; }

    public SchemaMatching? SchemaMatching { get; init; }

    public Action<SchemaMatching> ProcessUserConfirmation { get; init; }

    public PasteOperationMapperBehavior MapperBehavior { get; init; }
}
