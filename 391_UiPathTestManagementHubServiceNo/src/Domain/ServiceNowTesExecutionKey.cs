/*
 * Composite key that locates a ServiceNowTestExecutionEntity by connection and test execution.
 * ToArray puts the test execution first, matching the entity's column Order values 0 and 1.
 * GetLogicPredicate requires both fields to match.
 */
using System.Linq.Expressions;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Domain;

public class ServiceNowTesExecutionKey : ILogicCompositeKey<ServiceNowTestExecutionEntity>
{
    public ServiceNowTesExecutionKey()
    {
    }

    public ServiceNowTesExecutionKey(Guid connectionId, Guid tmTestExecutionId)
    {
        ConnectionId = connectionId;
        TmTestExecutionId = tmTestExecutionId;
    }

    public Guid ConnectionId { get; set; }

    public Guid TmTestExecutionId { get; set; }

    public object[] ToArray() => new object[] { TmTestExecutionId, ConnectionId };

    public Expression<Func<ServiceNowTestExecutionEntity, bool>> GetLogicPredicate() => e =>
        e.ConnectionId == ConnectionId && e.TmTestExecutionId == TmTestExecutionId;
}
