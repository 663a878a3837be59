/*
 * Plain mutable container for the parameters of one execution job: its identity, the target folder
 * references, debugging, highlighting and logging switches, flow control actions, input arguments
 * and profiling options.
 */
using System;
using System.Collections.Generic;
using UiPath.Executor.Debugger.Api.Models.FlowControl;
using UiPath.Service.Api.Profiler;

namespace UiPath.Studio.Plugin.Workflow.Execution.Models;
internal sealed class ExecuteJob
{
    public Guid? JobId { get; set; }
    public string FilePath { get; set; }
    /// <summary>
    /// The folder is given by several nullable or optional properties, and nothing here keeps them
    /// consistent with one another.
    /// </summary>
    public long? FolderId { get; set; }
    public string FolderPath { get; set; }
    public Guid? FolderKey { get; set; }
    public string FolderKeyPath { get; set; }
    public Guid PersistenceId { get; set; }
    public bool IsDebugging { get; set; }
    public bool ElementsHighlighted { get; set; }
    public bool ActivitiesLogged { get; set; }
    public IFlowControlAction[] FlowControlActions { get; set; }
    public IDictionary<string, object> InputArguments { get; set; }
    public bool RunInChildSession { get; set; }
    public JobProfilingOptions ProfilingOptions { get; set; }
}
