/*
 * Computes relations between DOM raw UI elements asynchronously, returning them as a sequence of
 * DOMRelation.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMRelationsService
    {
        Task<IEnumerable<DOMRelation>> GetRelationsAsync(IEnumerable<DOMRawUiNodeElement> elements, CancellationToken token);
    }
}
