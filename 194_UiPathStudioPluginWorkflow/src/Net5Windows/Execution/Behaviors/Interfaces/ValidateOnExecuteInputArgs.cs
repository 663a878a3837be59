/*
 * Carries either the list of files to validate before a run or a flag asking for validation of the
 * whole project.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Net5Windows.Execution.Behaviors.Interfaces
{
    public sealed class ValidateOnExecuteInputArgs
    {
        public bool PerformFullProjectValidation { get; set; }

        public IReadOnlyCollection<string> FilesToValidate { get; set; } = [];
    }
}
