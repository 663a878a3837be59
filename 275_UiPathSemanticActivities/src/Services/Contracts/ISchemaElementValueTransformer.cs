/*
 * Applies an array of element transformations and returns a dictionary whose keys and values are
 * both typed as schema elements.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface ISchemaElementValueTransformer
    {
        Task<Dictionary<ISchemaElement, ISchemaElement>> TransformElementsAsync(
            SchemaElementTransformation[] elementsTransformations, CancellationToken token);
    }
}
