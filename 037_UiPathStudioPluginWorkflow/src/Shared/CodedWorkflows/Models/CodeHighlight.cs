using JetBrains.Annotations;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Common.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Diagnostics.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Services.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.ViewModels;


namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models {
    /// <summary>
    /// A marker for one code spot; Type says how it is shown, and LocationReference or
    /// ExceptionRecord may be null when the highlight does not carry them.
    /// </summary>
    public class CodeHighlight {
        public CodeHighlightType Type { get; set; }

        [CanBeNull]
        public CodedWorkflowLocationReference LocationReference { get; set; }

        [CanBeNull]
        public CodeExceptionRecord ExceptionRecord { get; set; }

        /// <summary>
        /// Takes only the breakpoint's location; Type and ExceptionRecord keep their defaults until
        /// set.
        /// </summary>
        public CodeHighlight(CodeBreakpoint codeBreakpoint) {
            LocationReference = codeBreakpoint.Location;
        }

        public CodeHighlight() {
        }
    }
}
