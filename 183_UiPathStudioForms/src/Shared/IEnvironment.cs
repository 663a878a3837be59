namespace UiPath.Studio.Forms.Shared;

/// <summary>
/// What the editor reads of its process, so that it can be given other values.
/// </summary>
public interface IEnvironment
{
    int CurrentManagedThreadId { get; }
}
