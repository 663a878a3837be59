/*
 * Read-only id, project, name and object key for search.
 */
namespace UiPath.TestManagementHub.Common.Domain;

public interface ISearchableEntity
{
    Guid Id { get; }

    public Guid ProjectId { get; }

    public string Name { get; }

    public string ObjKey { get; }
}
