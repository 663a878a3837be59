/*
 * Maps a row of the TestExecutions table that links a Test Manager execution to a qTest test suite
 * for one connection. QtestTestExecutionKey finds that row by connection and execution, either
 * through an expression filter or as an ordered key array.
 */
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.Qtest.Connector.Domain;

[Table("TestExecutions")]
public class QtestTestExecutionEntity : BaseGuidEntity, ITenantAware
{
    /// <summary>
    /// Order 1 after TmTestExecutionId at Order 0 gives the column order that
    /// QtestTestExecutionKey.ToArray follows.
    /// </summary>
    [Column("ConnectionId", Order = 1)]
    public Guid ConnectionId { get; set; }
    
    [Column("QtestTestSuiteId")]
    public int QtestTestSuiteId { get; set; }

    [Column("TmTestExecutionId", Order = 0)]
    public Guid TmTestExecutionId { get; set; }
    
    [Column("TenantId")]
    public Guid TenantId { get; set; }
}
/// <summary>
/// Identifies an execution row by connection and Test Manager execution id instead of by its Guid
/// id.
/// </summary>
public class QtestTestExecutionKey : ILogicCompositeKey<QtestTestExecutionEntity>
{
    public Guid ConnectionId { get; set; }
    public Guid TmTestExecutionId { get; set; }

    public QtestTestExecutionKey() { }

    public QtestTestExecutionKey(Guid connectionId, Guid tmTestExecutionId)
    {
        ConnectionId = connectionId;
        TmTestExecutionId = tmTestExecutionId;
    }
    
    /// <summary>
    /// The values come in column order, execution id first and then connection id, matching Order 0
    /// and Order 1 on the entity; swapping them would break that match.
    /// </summary>
    public object[] ToArray()
    {
        return new object[]
        {
            TmTestExecutionId,
            ConnectionId,
        };
    }

    /// <summary>
    /// Both ids must match; as an expression tree the filter can be translated into a query.
    /// </summary>
    public System.Linq.Expressions.Expression<Func<QtestTestExecutionEntity, bool>> GetLogicPredicate()
    {
        return e =>
            e.ConnectionId == ConnectionId &&
            e.TmTestExecutionId == TmTestExecutionId;
    }
}
