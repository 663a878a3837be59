/*
 * Removes the first PresentationFramework assembly reference element from workflow XAML and
 * returns null or empty input unchanged; the pattern has no regex metacharacters, so it matches
 * literally.
 */
using System.Text.RegularExpressions;

namespace UiPath.Studio.WebProjects.Services
{
    public sealed class WorkflowXamlWebConveter
    {
        private const string PresentationFrameworkReference = @"<AssemblyReference>PresentationFramework</AssemblyReference>";

        public string Convert(string workflowXaml)
        {
            if (string.IsNullOrEmpty(workflowXaml))
            {
                return workflowXaml;
            }

            var regex = new System.Text.RegularExpressions.Regex(PresentationFrameworkReference);
            return regex.Replace(workflowXaml, "", 1);
        }
    }
}
