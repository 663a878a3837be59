/*
 * Identifies one ParameterEntity by object type, object id and parameter id. It turns them into an
 * expression tree that a LINQ provider can translate into a query filter.
 */
using System;
using System.Linq.Expressions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Service.Abstract;

namespace UiPath.TestManagementHub.TestManagement.Domain;

public class ParameterKey : ILogicCompositeKey<ParameterEntity>
{
    public ObjectType ObjectType { get; }
    public Guid ObjectId { get; }
    public Guid Id { get; }

    public ParameterKey(ObjectType objectType, Guid objectId, Guid id)
    {
        ObjectType = objectType;
        ObjectId = objectId;
        Id = id;
    }

    public Expression<Func<ParameterEntity, bool>> GetLogicPredicate()
    {
        // The lambda captures this key's properties, so every row is compared against the
        // constructor's values. A row matches only when all three are equal.
        return e =>
            ((ObjectType)e.ObjectType == ObjectType
             && e.ObjectId == ObjectId
             && e.Id == Id);
    }
}
