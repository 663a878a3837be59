/*
 * Asynchronous contract that turns transform arguments into a TransformResult.
 */
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.Studio.Workflow.Shared.Triggers;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface IStartTransform
    {
        Task<TransformResult> Transform(TransformArgs args);
    }
}
