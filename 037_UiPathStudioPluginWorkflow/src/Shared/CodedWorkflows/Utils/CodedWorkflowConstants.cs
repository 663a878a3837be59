/*
 * Minimum version requirements for the coded workflows package. Each property builds a new Package
 * from the package name and the string form of a version on every access. The usage and install
 * minimums are both 23.10.3, while the generation minimum is a 23.8.0 prerelease.
 */
using NuGet.Versioning;

using UiPath.Activities.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Utils
{
    public class CodedWorkflowConstants
    {
        private static readonly SemanticVersion MinVersionForCodedWorkflows = new SemanticVersion(23, 10, 3);
        private static readonly SemanticVersion MinVersionForInstallingCodedWorkflows = new SemanticVersion(23, 10, 3);
        /// <summary>
        /// Under semantic versioning, the preview label makes this version sort below plain 23.8.0.
        /// </summary>
        private static readonly SemanticVersion MinVersionORCodeGenerationCodedWorkflows = new SemanticVersion(23, 8, 0, "preview");
        public const string CodedWorkflowsPackageName = "UiPath.CodedWorkflows";
        public static Package MinimumRequirementPackageCodedWorkflows => new Package(CodedWorkflowsPackageName, MinVersionForCodedWorkflows.ToString());
        public static Package MinimumRequirementInstallPackageCodedWorkflows => new Package(CodedWorkflowsPackageName, MinVersionForInstallingCodedWorkflows.ToString());
        public static Package MinimumRequirementPackageCodedWorkflowsORGeneration => new Package(CodedWorkflowsPackageName, MinVersionORCodeGenerationCodedWorkflows.ToString());
    }
}
