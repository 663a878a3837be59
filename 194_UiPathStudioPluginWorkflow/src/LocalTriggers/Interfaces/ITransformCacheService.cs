/*
 * Cache contract keyed by TransformArgs. TryGetFromCache follows the Try pattern and returns false
 * on a miss, and StoreInCache saves a result.
 */
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Workflow.Shared.Triggers;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface ITransformCacheService
    {
        bool TryGetFromCache(TransformArgs args, out TransformResult transformResult);

        void StoreInCache(TransformArgs args, TransformResult transformResult);
    }
}
