using System;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// Carries the job and folder for an execution; either value may be null.
    /// </summary>
    public class UiExecutionContext
    {
        /// <summary>
        /// Gets or sets the unique identifier of the job using this execution context.
        /// </summary>
        public Guid? JobKey { get; set; }

        /// <summary>
        /// Gets or sets the folder path of this execution context.
        /// </summary>
        public string FolderPath { get; set; }
    }
}
