/*
 * Command asking for custom fields on one object of a project. Its own properties are read-only
 * and are set only by the constructor, which also fills the inherited CorrelationId.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public sealed class CreateCustomFields : CommandBase
{
    public Guid ProjectId { get; }

    public Guid ObjectId { get; }

    public ObjectType ObjectType { get; }

    public CreateCustomFields(Guid projectId, Guid objectId, ObjectType objectType, Guid correlationId)
    {
        ProjectId = projectId;
        ObjectId = objectId;
        ObjectType = objectType;
        CorrelationId = correlationId;
    }

    /// <summary>
    /// Two commands are equal only when project, object, object type and correlation id all match.
    /// </summary>
    private bool Equals(CreateCustomFields other)
    {
        return ProjectId.Equals(other.ProjectId) && ObjectId.Equals(other.ObjectId) && ObjectType == other.ObjectType && CorrelationId.Equals(other.CorrelationId);
    }

    public override bool Equals(object? obj)
    {
        return ReferenceEquals(this, obj) || obj is CreateCustomFields other && Equals(other);
    }

    /// <summary>
    /// The hash leaves CorrelationId out, which still agrees with Equals.
    /// </summary>
    public override int GetHashCode()
    {
        return HashCode.Combine(ProjectId, ObjectId, (int) ObjectType);
    }
}
