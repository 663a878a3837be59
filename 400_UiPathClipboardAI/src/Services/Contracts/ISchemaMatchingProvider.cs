/*
 * Tracks whether the mapper is requested and raises IsMapperRequestedChanged and MapperShown. It
 * also hands out the mapper operation and matches source and target schemas.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISchemaMatchingProvider
    {
        event EventHandler IsMapperRequestedChanged;

        event EventHandler MapperShown;

        bool IsMapperRequested { get; }

        void CancelMapperRequest();

        void RequestMapper();

        void RequestMapperImmediate();

        IMapperOperation GetMapperOperation();

        /// <summary>
        /// The synchronous form takes the element mappings explicitly, while the async form takes a
        /// single request and can be cancelled.
        /// </summary>
        SchemaMatching MatchSchemas(Schema sourceSchema, Schema targetSchema, SchemaElementMapping[] mappings);

        Task<SchemaMatchingResult> MatchSchemasAsync(SchemaMatchingRequest request, CancellationToken token);
    }
}
