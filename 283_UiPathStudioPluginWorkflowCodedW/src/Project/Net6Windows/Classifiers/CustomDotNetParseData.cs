using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers
{
    /// <summary>
    /// The editor parser's .NET parse data, supplemented with the code analysis results for the same
    /// document (see <see cref="CustomParser"/>): unused ranges, the server's errors and the code
    /// generation candidates. The server's errors, once set, stand in for the parser's own.
    /// </summary>
    public class CustomDotNetParseData : IDotNetParseData
    {
        private readonly IDotNetParseData _parseData;

        public CustomDotNetParseData(IDotNetParseData parseData)
        {
            _parseData = parseData;
        }

        public ITextSnapshot Snapshot => _parseData.Snapshot;

        public IAstNode Ast => _parseData.Ast;

        public IEnumerable<IParseError> Errors => OmnisharpErrors ?? _parseData.Errors;

        public NormalizedTextSnapshotRangeCollection UnusedRanges { get; set; }

        public IEnumerable<ParseError> OmnisharpErrors { get; set; }

        public IEnumerable<CodeGenerationCandidate> CodeGenerationCandidates { get; set; }
    }
}
