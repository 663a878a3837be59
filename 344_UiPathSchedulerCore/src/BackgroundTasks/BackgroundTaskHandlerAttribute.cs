namespace UiPath.Scheduler.Core.BackgroundTasks;

/// <summary>
/// Marks an <see cref="IBackgroundTaskHandler"/> interface as having an explicit background task name.
/// Without this attribute, the handler is not registered in our library.
/// Also, the explicit name will be used instead of the type name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public class BackgroundTaskHandlerAttribute : Attribute
{
    /// <summary>
    /// Only one name per class is allowed, because AllowMultiple is false.
    /// </summary>
    public BackgroundTaskHandlerAttribute(string name)
    {
        Name = name;
    }

    public string Name { get; }
}
