/*
 * Carries the context frames collected for one target activity. It stores the sequence exactly as
 * passed, so a lazy sequence would be enumerated again by each reader.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces
{
    internal class ContextTrace
    {
        public ContextTrace(IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> frames)
        {
            Frames = frames;
        }

        public IEnumerable<UiPath.Activities.Contracts.CommonScenarios.ContextFrame> Frames { get; }
    }
}
