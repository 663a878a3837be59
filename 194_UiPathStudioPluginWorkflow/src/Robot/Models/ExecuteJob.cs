/*
 * Carries the options for one run to RobotStudioBridge.StartJob, which copies them into the job
 * model. The logging and highlighting flags take effect there only while IsDebugging is set.
 */
using System;
using System.Collections.Generic;
using UiPath.Service.Api.Service.Models.FlowControl;

namespace UiPath.Studio.Plugin.Workflow.Robot.Models
{
    internal class ExecuteJob
    {
        public string FilePath { get; set; }

        public long? FolderId { get; set; }

        public string FolderPath { get; set; }

        public Guid PersistenceId { get; set; }

        public bool IsDebugging { get; set; }

        public bool ElementsHighlighted { get; set; }

        public bool ActivitiesLogged { get; set; }

        public IFlowControlAction[] FlowControlActions { get; set; }

        public IDictionary<string, object> InputArguments { get; set; }

        public bool RunInChildSession { get; set; }
    }
}
