/*
 * Contract that produces a single Activity from transform arguments alone.
 */
using System.Activities;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    public interface IParallelTransform
    {
        Activity Transform(TransformArgs args);
    }
}
