/*
 * Plain data model for one definition location, with optional metadata-source and
 * source-generated-file details.
 */
#nullable disable
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class Definition
    {
        public V2.Location Location { get; set; }

        public MetadataSource MetadataSource { get; set; }

        public SourceGeneratedFileInfo SourceGeneratedFileInfo { get; set; }
    }
}
