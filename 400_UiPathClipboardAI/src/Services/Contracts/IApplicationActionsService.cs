namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Service which performs some basic <see cref="App"/> actions
/// </summary>
internal interface IApplicationActionsService
{
    /// <summary>
    /// Starts showing the app asynchronously
    /// </summary>
    Task ShowAppAsync();

    /// <summary>
    /// Starts hiding the app asynchronously
    /// </summary>
    Task HideAppAsync();
}
