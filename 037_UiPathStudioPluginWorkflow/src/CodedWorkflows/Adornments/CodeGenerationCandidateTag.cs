/*
 * Tag that wraps an arbitrary value, which candidates use as a key computed from their range
 * offsets.
 */
using ActiproSoftware.Text.Tagging;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments
{
    public class CodeGenerationCandidateTag : ITag
    {
        public CodeGenerationCandidateTag(object value) => Value = value;
        public object Value { get; set; }
    }
}
