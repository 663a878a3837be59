/*
 * Wraps a platform id string in a CompositeActivityId; a null string gives null.
 */
namespace UiPath.Shared.Workflow;

public static class CompositeActivityIdFactory
{
    public static CompositeActivityId FromPlatformId(string platformId) =>
        platformId == null ? null : new CompositeActivityId { Id = platformId };
}
