/*
 * Records which qTest test run and test case version a Test Manager test case produced within an
 * execution. Each row is identified by four fields, and QtestTestCaseLogKey builds a filter
 * expression from those same four fields so one row can be found without its Guid id.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.Qtest.Connector.Domain;

[Table("TestCaseLogs")]
public class QtestTestCaseLogEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// Order values 0 to 3 on TmTestExecutionId, TmTestCaseId, VariationId and ConnectionId fix the
    /// positions of the four columns that also form QtestTestCaseLogKey.
    /// </summary>
    [Column("ConnectionId", Order = 3)]
    public Guid ConnectionId { get; set; }

    [Column("TmTestCaseId", Order = 1)]
    public Guid TmTestCaseId { get; set; }

    [Column("TmTestExecutionId", Order = 0)]
    public Guid TmTestExecutionId { get; set; }

    [Column("QtestTestRunId")]
    public int QtestTestRunId { get; set; }

    [Column("QtestTestCaseVersionId")]
    public int QtestTestCaseVersionId { get; set; }

    [Column("VariationId", Order = 2)]
    public string VariationId { get; set; }

    [Column("TenantId")]
    public Guid TenantId { get; set; }
}

/// <summary>
/// Identifies a log row by connection, test case, execution and variation instead of by its Guid
/// id.
/// </summary>
public class QtestTestCaseLogKey : ILogicCompositeKey<QtestTestCaseLogEntity>
{
    public Guid ConnectionId { get; set; }
    public Guid TmTestCaseId { get; set; }
    public Guid TmTestExecutionId { get; set; }
    public string VariationId { get; set; }

    public QtestTestCaseLogKey()
    {
    }

    /// <summary>
    /// Used when there is no variation; the variation is stored as an empty string.
    /// </summary>
    public QtestTestCaseLogKey(Guid connectionId, Guid tmTestCaseId, Guid tmTestExecutionId)
        : this(connectionId, tmTestCaseId, tmTestExecutionId, string.Empty)
    {
    }

    public QtestTestCaseLogKey(Guid connectionId, Guid tmTestCaseId, Guid tmTestExecutionId, string variationId)
    {
        ConnectionId = connectionId;
        TmTestCaseId = tmTestCaseId;
        TmTestExecutionId = tmTestExecutionId;
        // A null variation becomes an empty string, so the key never compares VariationId against
        // null.
        VariationId = variationId ?? string.Empty;
    }

    /// <summary>
    /// Returns an expression tree rather than a delegate, so the filter can be translated into a
    /// query; all four fields must match.
    /// </summary>
    public System.Linq.Expressions.Expression<Func<QtestTestCaseLogEntity, bool>> GetLogicPredicate()
    {
        return e =>
            e.ConnectionId == ConnectionId &&
            e.TmTestCaseId == TmTestCaseId &&
            e.TmTestExecutionId == TmTestExecutionId &&
            e.VariationId == VariationId;
    }
}
