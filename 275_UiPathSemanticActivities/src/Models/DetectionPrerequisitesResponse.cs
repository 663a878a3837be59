namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// Whether what a detection needs is in place; the message says what is missing.
/// </summary>
internal class DetectionPrerequisitesResponse
{
    public bool IsSuccess { get; init; }

    public string Message { get; init; }

    public static DetectionPrerequisitesResponse Success() => new() { IsSuccess = true, Message = string.Empty };

    public static DetectionPrerequisitesResponse Fail(string message) => new() { IsSuccess = false, Message = message };
}
