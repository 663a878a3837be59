/*
 * Record that bundles source and destination schemas, their schema matching and the paste mapper
 * behavior. Each value is set at initialization.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.API.Enums;

namespace UiPath.ClipboardAI.Services.Contracts
{
    internal record SchemaMatchingRequest
    {
        public Schema SourceSchema { get; init; } 

        public Schema DestinationSchema { get; init; }

        public SchemaMatching SchemaMatching { get; init; }

        public PasteOperationMapperBehavior MapperBehavior { get; init; }
    }
}
