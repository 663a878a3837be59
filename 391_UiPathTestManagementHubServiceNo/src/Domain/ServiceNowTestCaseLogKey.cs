/*
 * Identifies one test case log row by connection, test case, test execution and variation, and
 * turns that identity into an expression predicate for querying ServiceNowTestCaseLogEntity.
 */
using System;
using System.Linq.Expressions;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

public class ServiceNowTestCaseLogKey : ILogicCompositeKey<ServiceNowTestCaseLogEntity>
{
    public Guid ConnectionId { get; set; }
    public Guid TmTestCaseId { get; set; }
    public Guid TmTestExecutionId { get; set; }
    public string VariationId { get; set; }

    public ServiceNowTestCaseLogKey()
    {
    }

    /// <summary>
    /// Without a variation the key uses an empty string, so it matches rows whose VariationId is an
    /// empty string.
    /// </summary>
    public ServiceNowTestCaseLogKey(Guid connectionId, Guid tmTestCaseId, Guid tmTestExecutionId)
        : this(connectionId, tmTestCaseId, tmTestExecutionId, string.Empty)
    {
    }

    public ServiceNowTestCaseLogKey(Guid connectionId, Guid tmTestCaseId, Guid tmTestExecutionId, string variationId)
    {
        ConnectionId = connectionId;
        TmTestCaseId = tmTestCaseId;
        TmTestExecutionId = tmTestExecutionId;
        // Null becomes an empty string, so both constructors build the same key when there is no
        // variation.
        VariationId = variationId ?? string.Empty;
    }

    /// <summary>
    /// The lambda captures this key, so it reads the property values when the expression is
    /// evaluated, not when it is built; all four fields must be equal.
    /// </summary>
    public Expression<Func<ServiceNowTestCaseLogEntity, bool>> GetLogicPredicate() =>
        e => 
            e.ConnectionId == ConnectionId &&
            e.TmTestCaseId == TmTestCaseId &&
            e.TmTestExecutionId == TmTestExecutionId &&
            e.VariationId == VariationId;
}
