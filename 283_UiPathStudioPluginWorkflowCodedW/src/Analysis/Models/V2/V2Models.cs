#nullable disable
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models.V2
{
    /// <summary>A zero-based position in a file.</summary>
    internal class Point
    {
        public int Line { get; set; }
        public int Column { get; set; }
    }

    internal class Range
    {
        public Point Start { get; set; }
        public Point End { get; set; }
    }

    internal class Location
    {
        public string FileName { get; set; }
        public Range Range { get; set; }
    }

    /// <summary>
    /// One definition target of the V2 go-to-definition answer; MetadataSource is set when Location points into
    /// a referenced assembly rather than a project file.
    /// </summary>
    internal class Definition
    {
        public Location Location { get; set; }
        public MetadataSource MetadataSource { get; set; }
        public SourceGeneratedFileInfo SourceGeneratedFileInfo { get; set; }
    }

    internal class GoToDefinitionRequest : Request
    {
        public int Timeout { get; set; } = 10000;
        public bool WantMetadata { get; set; }
    }

    internal class GoToDefinitionResponse
    {
        public Definition[] Definitions { get; set; }
    }

    internal class SemanticHighlightRequest : Request
    {
        /// <summary>The lines to classify; null for the whole file.</summary>
        public Range Range { get; set; }
    }

    internal class SemanticHighlightSpan
    {
        public int StartLine { get; set; }
        public int StartColumn { get; set; }
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
        public int Type { get; set; }
        public int[] Modifiers { get; set; }
    }

    internal class SemanticHighlightResponse
    {
        public SemanticHighlightSpan[] Spans { get; set; }
    }

    internal class OmniSharpCodeAction
    {
        public string Identifier { get; set; }
        public string Name { get; set; }
        public string CodeActionKind { get; set; }
    }

    internal class GetCodeActionsRequest : Request
    {
        public Range Selection { get; set; }
    }

    internal class GetCodeActionsResponse
    {
        public IEnumerable<OmniSharpCodeAction> CodeActions { get; set; }
    }

    internal class RunCodeActionRequest : Request
    {
        public string Identifier { get; set; }
        public Range Selection { get; set; }
        public bool WantsTextChanges { get; set; }
        public bool ApplyTextChanges { get; set; } = true;
        public bool WantsAllCodeActionOperations { get; set; }
    }

    internal class RunCodeActionResponse
    {
        public IEnumerable<ModifiedFileResponse> Changes { get; set; }
    }

    internal class BlockStructureRequest : FileBasedRequest
    {
    }

    internal class CodeFoldingBlock
    {
        public Range Range { get; set; }
        public string Kind { get; set; }
    }

    internal class BlockStructureResponse
    {
        public IEnumerable<CodeFoldingBlock> Spans { get; set; }
    }

    internal class CodeStructureRequest : FileBasedRequest
    {
    }

    internal class CodeElement
    {
        public string Kind { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IReadOnlyList<CodeElement> Children { get; set; }
        public IReadOnlyDictionary<string, Range> Ranges { get; set; }
        public IReadOnlyDictionary<string, object> Properties { get; set; }
    }

    internal class CodeStructureResponse
    {
        public IReadOnlyList<CodeElement> Elements { get; set; }
    }
}
