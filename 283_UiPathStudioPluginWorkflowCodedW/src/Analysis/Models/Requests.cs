/*
 * Defines request payloads as plain property bags in one inheritance chain. FileBasedRequest
 * carries only the file name, Request adds cursor position, buffer text and text changes, and each
 * specific request adds the options its operation needs. Nullable value types let an unset value
 * stay distinct from 0 or false. Non-nullable ones such as CodeAction and ExpandTab always hold a
 * value, defaulting to 0 or false.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class FileBasedRequest
    {
        public string FileName { get; set; }
    }

    internal class Request : FileBasedRequest
    {
        public int? Line { get; set; }
        public int? Column { get; set; }
        public string Buffer { get; set; }
        public List<LinePositionSpanTextChange> Changes { get; set; }
        public bool? ApplyChangesTogether { get; set; }
    }

    internal class FindImplementationsRequest : Request
    {
    }

    /// <summary>
    /// Extends MetadataSource rather than Request, so it carries no FileName or position, only what
    /// MetadataSource declares plus an optional Timeout.
    /// </summary>
    internal class MetadataRequest : MetadataSource
    {
        public int? Timeout { get; set; }
    }

    internal class MetadataResponse
    {
        public string SourceName { get; set; }
        public string Source { get; set; }
    }

    internal class UpdateBufferRequest : Request
    {
        public bool? FromDisk { get; set; }
    }

    internal class AddToProjectRequest : Request
    {
    }

    internal class RemoveFromProjectRequest : Request
    {
    }

    internal class FindUsagesRequest : Request
    {
        public bool OnlyThisFile { get; set; }

        public bool ExcludeDefinition { get; set; }
    }

    internal class FindSymbolsRequest : Request
    {
        public string Filter { get; set; }

        public int? MaxItemsToReturn { get; set; }
    }

    internal class FormatRequest : Request
    {
        public bool ExpandTab { get; set; }
    }

    internal class CodeActionRequest : Request
    {
        public int CodeAction { get; set; }
        public bool? WantsTextChanges { get; set; }

        public int? SelectionStartColumn { get; set; }
        public int? SelectionStartLine { get; set; }
        public int? SelectionEndColumn { get; set; }
        public int? SelectionEndLine { get; set; }
    }

    internal class FormatResponse
    {
        public string Buffer { get; set; }
    }

    internal class FormatAfterKeystrokeRequest : Request
    {
        public string Character { get; set; }
    }

    /// <summary>
    /// EndLine and EndColumn are non-nullable, unlike the inherited Line and Column, so an unset
    /// end reads as 0.
    /// </summary>
    internal class FormatRangeRequest : Request
    {
        public int EndLine { get; set; }
        public int EndColumn { get; set; }
    }

    internal class FormatRangeResponse
    {
        public List<TextChange> Changes { get; set; }
    }
}
