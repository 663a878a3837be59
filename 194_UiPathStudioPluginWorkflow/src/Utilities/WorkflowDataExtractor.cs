using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Xml.Linq;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    /// <summary>
    /// Reads what a workflow file refers to outside itself: the informative screenshots of its
    /// activities (kept as "&lt;id&gt;.png" under the project's .screenshots folder), and the
    /// project folder it sits in.
    /// </summary>
    internal static class WorkflowDataExtractor
    {
        private const string InformativeScreenshotAttribute = "InformativeScreenshot";
        private const string ProjectFileName = "project.json";

        /// <summary>
        /// The distinct, non-empty values of every InformativeScreenshot attribute in the file;
        /// none when the file is missing or is not XML.
        /// </summary>
        public static IEnumerable<string> ExtractUsedImageIds(IFileSystem fileSystem, string workflowFilePath)
        {
            if (!fileSystem.File.Exists(workflowFilePath))
            {
                return Enumerable.Empty<string>();
            }

            XDocument document;
            try
            {
                using var stream = fileSystem.File.OpenRead(workflowFilePath);
                document = XDocument.Load(stream);
            }
            catch (System.Xml.XmlException)
            {
                return Enumerable.Empty<string>();
            }

            return document.Descendants()
                .SelectMany(e => e.Attributes())
                .Where(a => a.Name.LocalName == InformativeScreenshotAttribute && !string.IsNullOrWhiteSpace(a.Value))
                .Select(a => a.Value.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// The nearest folder above the file (its own folder first) that holds a project.json;
        /// null when there is none.
        /// </summary>
        public static string GetParentProjectDir(IFileSystem fileSystem, string workflowFilePath)
        {
            var directory = fileSystem.Path.GetDirectoryName(fileSystem.Path.GetFullPath(workflowFilePath));
            while (!string.IsNullOrEmpty(directory))
            {
                if (fileSystem.File.Exists(fileSystem.Path.Combine(directory, ProjectFileName)))
                {
                    return directory;
                }

                directory = fileSystem.Path.GetDirectoryName(directory);
            }

            return null;
        }
    }
}
