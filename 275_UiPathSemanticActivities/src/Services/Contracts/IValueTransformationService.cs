using Newtonsoft.Json;
using System.Collections.Generic;
using System.Threading;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Models.Caching;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Asks the semantic server to transform values by their commands.
    /// </summary>
    internal interface IValueTransformationService : ISchemaElementValueTransformer
    {
        Task<IReadOnlyDictionary<ValueTransformation, ValueTransformationResponse>> GetTransformationsAsync(ValueTransformation[] transformations, CancellationToken token);
    }
}
