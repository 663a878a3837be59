/*
 * Describes one execution location as a workflow context plus file path, activity name and type,
 * and a faulted flag; instances can be compared for equality.
 */
using System;
using UiPath.Studio.Plugin.Workflow.Debugger.Common.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.CallStack.Models
{
    public interface IExecutionLocationDetails : IWorkflowContext, IEquatable<IExecutionLocationDetails>
    {
        string RelativeFilePath { get; }

        string ActivityName { get; }

        string ActivityTypeName { get; }

        bool IsFaulted { get; }
    }
}
