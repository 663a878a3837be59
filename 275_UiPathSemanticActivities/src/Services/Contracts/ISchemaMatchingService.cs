using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Matches a source schema to a destination schema, and saves what the user matched.
    /// </summary>
    internal interface ISchemaMatchingService
    {
        Task SaveUserQueryMatchingAsync(SchemaMatching userMatching);

        Task<SchemaMatching> GetSchemaMatchingAsync(Schema source, Schema target, ISchemaElementValueTransformer schemaElementValueTransformer, CancellationToken token);

        Task<SchemaMatching> GetSchemaMatchingQueryAsync(Schema source, Schema target, ISchemaElementValueTransformer schemaElementValueTransformer, CancellationToken token);

        Task SaveUserSchemaMatching(SchemaMatching predictedMatching, SchemaMatching userMatching);

        /// <summary>Replaces the source elements that have a transformation with their transformed copies.</summary>
        Task ApplyTransformationsAsync(SchemaMatching schemaMatching, CancellationToken token);

        bool TryInferSchemaMatching(Schema sourceSchema, Schema destinationSchema, out SchemaMatching matching);
    }
}
