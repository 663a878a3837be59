// Stand-in for the robot's workflow processor library: a project's workflow documents read from their files, the
// mapping of breakpoints between a generated workflow and the ones it came from, the activity of a document, and the
// writer of a generated workflow file. Own code, written from the plug-in's calls.
using System;
using System.Activities;
using System.Activities.XamlIntegration;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xaml;
using System.Xml;
using System.Xml.Linq;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.WorkflowProcessor.Common.Interfaces
{
    /// <summary>A workflow of the project, by its path relative to the project's folder.</summary>
    public interface IWorkflow
    {
        string RelativePath { get; }
    }

    /// <summary>A workflow file read for a run: its XAML and where it lies.</summary>
    public interface IWorkflowDocument : IWorkflow
    {
        XDocument Document { get; }

        string DocumentAbsolutePath { get; }
    }

    /// <summary>Reads the project's workflow documents.</summary>
    public interface IWorkflowDocumentPreprocessor
    {
        /// <summary>
        /// The document of the workflow at <paramref name="workflowPath"/> (relative to the project's folder, or
        /// full), from <paramref name="xamlContent"/> when given, else from the file. A document that can't be read
        /// throws with <paramref name="throwOnError"/>, else gives null.
        /// </summary>
        IWorkflowDocument Load(string xamlContent, string workflowPath, bool throwOnError);
    }

    /// <summary>
    /// An activity (by its IdRef) of a generated workflow and the activity of the workflow it came from, where a
    /// breakpoint set on the latter stops.
    /// </summary>
    public class BreakpointMapping
    {
        public string SourceIdRef { get; set; }

        public string SourceDocumentAbsolutePath { get; set; }

        public string DestinationIdRef { get; set; }

        public string DestinationDocumentAbsolutePath { get; set; }
    }
}

namespace UiPath.WorkflowProcessor.Common.Preprocessing
{
    /// <summary>Reads the workflow documents of one project.</summary>
    public class WorkflowDocumentPreprocessor : IWorkflowDocumentPreprocessor
    {
        private readonly string _projectPath;

        public WorkflowDocumentPreprocessor(string projectPath, string projectName)
        {
            _projectPath = Path.GetFullPath(projectPath);
            ProjectName = projectName;
        }

        public string ProjectName { get; }

        public IWorkflowDocument Load(string xamlContent, string workflowPath, bool throwOnError)
        {
            try
            {
                var absolutePath = Path.GetFullPath(Path.Combine(_projectPath, workflowPath));
                var document = XDocument.Parse(xamlContent ?? File.ReadAllText(absolutePath), LoadOptions.PreserveWhitespace);
                return new WorkflowDocument(document, GetRelativePath(absolutePath), absolutePath);
            }
            catch (Exception) when (!throwOnError)
            {
                return null;
            }
        }

        private string GetRelativePath(string absolutePath)
        {
            var root = _projectPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return absolutePath.StartsWith(root, StringComparison.OrdinalIgnoreCase) ? absolutePath.Substring(root.Length) : absolutePath;
        }

        private sealed class WorkflowDocument : IWorkflowDocument
        {
            public WorkflowDocument(XDocument document, string relativePath, string absolutePath)
            {
                Document = document;
                RelativePath = relativePath;
                DocumentAbsolutePath = absolutePath;
            }

            public XDocument Document { get; }

            public string RelativePath { get; }

            public string DocumentAbsolutePath { get; }
        }
    }
}

namespace UiPath.WorkflowProcessor.Common.Loader
{
    public static class DynamicActivityLoader
    {
        /// <summary>The activity that a workflow document declares (its x:Class), named after the document's path.</summary>
        public static DynamicActivity LoadFromXmlDocument(XDocument document, string relativePath)
        {
            using (var reader = document.CreateReader())
            {
                var activity = ActivityXamlServices.Load(reader) as DynamicActivity
                    ?? throw new InvalidOperationException($"The workflow '{relativePath}' declares no activity class.");
                if (string.IsNullOrEmpty(activity.DisplayName))
                {
                    activity.DisplayName = Path.GetFileNameWithoutExtension(relativePath);
                }

                return activity;
            }
        }
    }
}

namespace UiPath.WorkflowProcessor.Common.Services.Interfaces
{
    /// <summary>Writes a generated workflow to its file.</summary>
    public interface ITemplatedWorkflowWriter
    {
        /// <summary>
        /// Saves the workflow's XAML to the file; the assemblies given are the ones its types come from beyond the
        /// workflow runtime's own.
        /// </summary>
        void WriteToFile(string path, ActivityBuilder activityBuilder, List<Assembly> assemblies);
    }
}

namespace UiPath.WorkflowProcessor.Common.Services
{
    public class TemplatedWorkflowWriter : Interfaces.ITemplatedWorkflowWriter
    {
        public void WriteToFile(string path, ActivityBuilder activityBuilder, List<Assembly> assemblies)
        {
            // The default schema context sees every loaded assembly, the ones given among them.
            var schemaContext = new XamlSchemaContext();
            using (var writer = XmlWriter.Create(path, new XmlWriterSettings { Indent = true }))
            using (var xamlWriter = new XamlXmlWriter(writer, schemaContext))
            using (var builderWriter = ActivityXamlServices.CreateBuilderWriter(xamlWriter))
            {
                XamlServices.Save(builderWriter, activityBuilder);
            }
        }
    }
}
