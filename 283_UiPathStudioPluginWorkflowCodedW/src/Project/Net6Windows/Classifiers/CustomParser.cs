/*
 * Wraps another parser and enriches its .NET parse result with data from the code analysis
 * service: unused code ranges, errors from the external analysis, and code generation candidates.
 * Parse first runs the wrapped parser. It then converts the analysis model's line and column spans
 * for the same source key into snapshot ranges or parse errors. These are stored on a
 * CustomDotNetParseData, which editor taggers read back from the document. A wrapped result that
 * is not .NET parse data is dropped and null is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using ActiproSoftware.Text.Utility;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Classifiers
{
    // Parser doesn't support some corner cases, so we are supplementing it with Omnisharp analysis.
    internal class CustomParser : IParser, IKeyedObject
    {
        private readonly IParser _wrappedParser;
        private readonly ICodeAnalysisService _codeAnalysisService;
        private readonly Func<IGenerationCandidateAnalysisService> _generationCandidateAnalysisService;

        public CustomParser(
            IParser parser,
            ICodeAnalysisService codeAnalysisService,
            Func<IGenerationCandidateAnalysisService> generationCandidateAnalysisService)
        {
            _wrappedParser = parser;
            _codeAnalysisService = codeAnalysisService;
            _generationCandidateAnalysisService = generationCandidateAnalysisService;
        }

        public string Key => "CustomParser";

        public IParseData Parse(IParseRequest request)
        {
            // The as cast yields null for any other parse data type, which leads to returning null
            // below rather than passing the wrapped result through.
            var parseData = _wrappedParser.Parse(request) as IDotNetParseData;

            if (parseData != null)
            {
                var result = new CustomDotNetParseData(parseData);
                var unusedQuickFixes = _codeAnalysisService.Model.QueryUnusedItems(request.SourceKey);

                var unusedRanges = new List<TextSnapshotRange>();
                // Each unused item's start and end line and column are mapped against the
                // request's own snapshot, so the ranges match the text version that was parsed.
                unusedQuickFixes.ForEach(x =>
                {
                    var start = request.Snapshot.PositionToOffset(new TextPosition(x.Line, x.Column));
                    var end = request.Snapshot.PositionToOffset(new TextPosition(x.EndLine, x.EndColumn));
                    unusedRanges.Add(new TextSnapshotRange(request.Snapshot, start, end));
                });

                // The unused-region tagger binary-searches this collection by offset, so it relies
                // on the normalized collection's ordering.
                result.UnusedRanges = new NormalizedTextSnapshotRangeCollection(unusedRanges);
                
                var omnisharpErrorQuickFixes = _codeAnalysisService.Model.QueryErrors(request.SourceKey);
                // The Select chain is deferred, so the errors are rebuilt from the query result
                // each time OmnisharpErrors is enumerated.
                result.OmnisharpErrors = omnisharpErrorQuickFixes
                                        .Select(x => new
                                            ParseError(
                                                ParseErrorLevel.Error,
                                                x.Text,
                                                new TextPositionRange(
                                                    x.Line, x.Column, x.EndLine, x.EndColumn
                                                    ))).Select(UpdateIfZeroLength);

                // The factory is called on every parse and may return null, in which case the
                // candidates are stored as null.
                var codeGenerationCandidates = _generationCandidateAnalysisService.Invoke()?.QueryCodeGenerationCandidates(request.Snapshot);
                result.CodeGenerationCandidates = codeGenerationCandidates;

                return result;
            }

            return null;
        }

        private static ParseError UpdateIfZeroLength(ParseError parseError)
        {
            if (parseError.PositionRange.IsZeroLength)
            {
                parseError.PositionRange = new TextPositionRange(
                        new TextPosition(
                            parseError.PositionRange.StartPosition.Line,
                            parseError.PositionRange.StartPosition.Character - 1),
                        parseError.PositionRange.EndPosition);
            }

            return parseError;
        }
    }
}
