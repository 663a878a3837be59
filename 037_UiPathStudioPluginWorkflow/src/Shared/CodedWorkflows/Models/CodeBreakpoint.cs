using System;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models
{
    /// <summary>
    /// A breakpoint set on a line of a coded workflow; the code editor's endpoint lists them.
    /// </summary>
    [Serializable]
    public class CodeBreakpoint
    {
        public CodedWorkflowLocationReference Location { get; set; }
    }

    /// <summary>
    /// A spot in a coded workflow's source file.
    /// </summary>
    [Serializable]
    public class CodedWorkflowLocationReference
    {
    }

    /// <summary>
    /// The exception that stopped a coded workflow, as the code editor's popup shows it.
    /// </summary>
    [Serializable]
    public class CodeExceptionRecord
    {
        public string ExceptionTypeName { get; set; }

        public string Message { get; set; }
    }

    /// <summary>
    /// How a code highlight is shown: a breakpoint's line, the current statement while
    /// debugging, or the line where an exception stopped the run.
    /// </summary>
    public enum CodeHighlightType
    {
        Breakpoint,
        CurrentStatement,
        Exception
    }
}
