/*
 * Locates the template workflow copied next to the program and reads a workflow file's text.
 */
using System.IO;
using System.Text;

namespace UiPath.CodedWorkflowsApiGenerator.Utils
{
    public static class WorkflowXamlUtils
    {
        /// <summary>
        /// In the program's folder, where the build copies the template.
        /// </summary>
        public static readonly string TemplateWorkflowPath =
            Path.Combine(System.AppContext.BaseDirectory, "Utils", "WorkflowTemplates", "TemplateWorkflow.xaml");

        public static string GetWorkflowContentFromPath(string workflowPath)
        {
            string workflowContent = ReadWorkflowContent(workflowPath);

            return workflowContent;
        }

        private static string ReadWorkflowContent(string workflowFile)
        {
            // Relative paths resolve against the current working directory, and File.OpenRead
            // throws if the file is missing or unreadable. The UTF-8 reader still honours a byte
            // order mark at the start of the file.
            workflowFile = Path.GetFullPath(workflowFile);
            using var stream = File.OpenRead(workflowFile);
            using var reader = new StreamReader(stream, Encoding.UTF8);
            return reader.ReadToEnd();
        }
    }
}
