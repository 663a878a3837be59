/*
 * Serializable call-stack location that adds a project directory, a workflow path and a fault flag
 * to the base workflow location.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Debugger.Common.Models;
using UiPath.Studio.Shared;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Debugger.CallStack.Models
{
    [Serializable]
    internal class ExecutionLocationDetails : WorkflowLocationDetails, IExecutionLocationDetails
    {
        #region Properties

        public string ProjectDirectoryPath { get; set; }

        public string WorkflowPath { get; set; }

        /// <summary>
        /// Returns null when there is no workflow path, and the workflow path unchanged when there
        /// is no project directory. Otherwise it returns the path made relative to the project
        /// directory, using the primary directory separator.
        /// </summary>
        public string RelativeFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(WorkflowPath))
                {
                    return null;
                }

                if (string.IsNullOrEmpty(ProjectDirectoryPath))
                {
                    return WorkflowPath;
                }

                return WorkflowPath.MakeRelative(ProjectDirectoryPath).EnforcePrimaryDirectorySeparator();
            }
        }

        public bool IsFaulted { get; set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Equality goes through IsMatching, so IsFaulted and ProjectDirectoryPath play no part in
        /// it.
        /// </summary>
        public bool Equals(IExecutionLocationDetails other)
        {
            return this.IsMatching(other);
        }

        #endregion
    }
}
