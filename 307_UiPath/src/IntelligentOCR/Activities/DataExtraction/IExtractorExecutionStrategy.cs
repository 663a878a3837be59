/*
 * Runs extractors asynchronously within a native activity context and returns an array of
 * execution results.
 */
using System.Threading.Tasks;
using System.Activities;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal interface IExtractorExecutionStrategy
    {
        Task<ExecuteExtractorResult[]> Execute(NativeActivityContext context);
    }
}
