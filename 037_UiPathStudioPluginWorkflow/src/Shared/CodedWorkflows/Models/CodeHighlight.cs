/*
 * Mutable model that pairs a highlight kind with an optional location and an optional exception
 * record, either of which may be null.
 */
using JetBrains.Annotations;
using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;


namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Models {
    public class CodeHighlight {
        public CodeHighlightType Type { get; set; }

        [CanBeNull]
        public CodedWorkflowLocationReference LocationReference { get; set; }

        [CanBeNull]
        public CodeExceptionRecord ExceptionRecord { get; set; }

        /// <summary>
        /// Copies only the breakpoint's location, so Type keeps its default value and
        /// ExceptionRecord stays null.
        /// </summary>
        public CodeHighlight(CodeBreakpoint codeBreakpoint) {
            LocationReference = codeBreakpoint.Location;
        }

        public CodeHighlight() {
        }
    }
}
