/*
 * Identifies a test case log row by four values and turns them into an expression that matches
 * XRayTestCaseLogEntity rows, for code that looks rows up through ILogicCompositeKey. The
 * three-argument constructor and a null variation both give an empty VariationId rather than null.
 */
using System.Linq.Expressions;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.XRay.Connector.Domain;

public class XRayTestCaseLogKey : ILogicCompositeKey<XRayTestCaseLogEntity>
{
    public Guid TestCaseId { get; set; }
    public Guid TestExecutionId { get; set; }
    public int RunId { get; set; }
    public string VariationId { get; set; }

    public XRayTestCaseLogKey()
    {
        
    }

    public XRayTestCaseLogKey(Guid testCaseId, Guid testExecutionId, int runId)
        : this(testCaseId, testExecutionId, runId, String.Empty)
    {
    }

    public XRayTestCaseLogKey(Guid testCaseId, Guid testExecutionId, int runId, string variationId)
    {
        TestCaseId = testCaseId;
        TestExecutionId = testExecutionId;
        RunId = runId;
        // A null variation is stored as an empty string, so new XRayTestCaseLogKey(a, b, 3, null)
        // matches only rows whose VariationId equals an empty string.
        VariationId = variationId ?? string.Empty;
    }

    /// <summary>
    /// The lambda reads the key's properties through a captured reference to this instance, not
    /// copies, and a row must match on all four fields.
    /// </summary>
    public Expression<Func<XRayTestCaseLogEntity, bool>> GetLogicPredicate() => e => e.TestCaseId == TestCaseId && e.TestExecutionId == TestExecutionId && e.RunId == RunId && e.VariationId == VariationId;
}
