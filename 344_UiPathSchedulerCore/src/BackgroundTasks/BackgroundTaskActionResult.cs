
namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Result of a <see cref="IBackgroundTaskOperation"/>.
/// Contains the suggested background task action for a operation.
/// This action can be overriden by other operations, on condition that the new suggested action has a higher precedence.
/// </summary>
public class BackgroundTaskActionResult
{
    /// <summary>
    /// Private so that only the static members below create instances. An unset Action has the enum
    /// default, which Execute relies on.
    /// </summary>
    private BackgroundTaskActionResult()
    {
    }

    public BackgroundTaskAction Action { get; private set; }
    public DateTime? DeferredScheduledTime { get; private set; }

    public static BackgroundTaskActionResult Defer(DateTime scheduledTime) => new BackgroundTaskActionResult
    {
        Action = BackgroundTaskAction.Defer,
        DeferredScheduledTime = scheduledTime,
    };

    /// <summary>
    /// Execute is the only preset that sets no Action; it carries the enum's default value.
    /// </summary>
    public static BackgroundTaskActionResult Execute { get; } = new BackgroundTaskActionResult();
    /// <summary>
    /// Shares Defer with Defer(), but leaves DeferredScheduledTime null.
    /// </summary>
    public static BackgroundTaskActionResult Release { get; } = new BackgroundTaskActionResult {
        Action = BackgroundTaskAction.Defer
    };
    public static BackgroundTaskActionResult Cancel { get; } = new BackgroundTaskActionResult
    {
        Action = BackgroundTaskAction.Cancel
    };
    public static BackgroundTaskActionResult Delete { get; } = new BackgroundTaskActionResult
    {
        Action = BackgroundTaskAction.Delete
    };
}
