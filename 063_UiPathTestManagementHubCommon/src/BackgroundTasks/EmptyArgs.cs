/*
 * Argument type with no data; one shared instance is exposed as Value.
 */
namespace UiPath.TestManagementHub.Common.BackgroundTasks;

public sealed class EmptyArgs
{
    public static EmptyArgs Value { get; } = new();
}
