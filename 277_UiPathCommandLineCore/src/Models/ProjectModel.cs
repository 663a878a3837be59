/*
 * Holds the three versions read from project.json plus the parsed JSON object; a version that
 * failed to parse keeps its default.
 */
using System;
using Newtonsoft.Json.Linq;
using UiPath.Project;

namespace UiPath.CommandLine.Core.Models
{
    public class ProjectModel
    {
        public Version SchemaVersion { get; set; }
        public Version StudioVersion { get; set; }
        public ProjectVersion ProjectVersion { get; set; }
        public JObject ProjectJObject { get; set; }
    }
}
