/*
 * Fixed maximum widths and heights for quick-info and variable-display views, plus a list of five
 * assembly file names grouped under the executor runtime.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities
{
    internal static class CodedWorkflowProjectConstants
    {

        public const int MaxWidthQuickInfo = 460;
        public const int MaxWidthDisplayVariable = 260;
        public const int MaxHeightQuickInfo = 640;
        public const int MaxHeightDisplayVariable = 60;
        
        /// <summary>
        /// A shared static List instance holding bare file names with no directory part.
        /// </summary>
        public static readonly List<string> ExecutorRuntimeAdditionalAssemblies = new List<string>
        {
            "UiPath.Robot.Activities.Api.dll",
            "UiPath.Api.Base.dll",
            "UiPath.Activities.Contracts.dll",
            "UiPath.Activities.Api.Base.dll",
            "Newtonsoft.Json.dll"
        };
    }
}
