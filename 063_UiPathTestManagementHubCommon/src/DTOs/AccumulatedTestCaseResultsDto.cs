/*
 * Holds four counters of test case results, one per outcome, each starting at zero.
 */
namespace UiPath.TestManagementHub.Common.DTOs
{
    public class AccumulatedTestCaseResultsDto
    {
        public int Passed { get; set; } = 0;
        public int Failed { get; set; } = 0;
        public int NoResult { get; set; } = 0;
        public int NotExecuted { get; set; } = 0;
    }

}
