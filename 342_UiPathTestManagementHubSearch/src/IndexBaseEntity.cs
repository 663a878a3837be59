namespace UiPath.TestManagementHub.Search;

/// <summary>
/// What every document of the index carries under the same field names; InternalId tells apart
/// the versions of one object's document, so a version is replaced or deleted through it.
/// </summary>
public abstract class IndexBaseEntity
{
    public Guid InternalId { get; set; }
}
