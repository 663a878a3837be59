/*
 * Queries a text snapshot for code generation candidates and returns them as an enumerable.
 */
using ActiproSoftware.Text;
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;

public interface IGenerationCandidateAnalysisService
{
    IEnumerable<CodeGenerationCandidate> QueryCodeGenerationCandidates(ITextSnapshot snapshot);
}
