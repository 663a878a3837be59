namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Manipulates with versions in cache!
/// </summary>
internal interface IClipboardAIVersionCache
{
    /// <summary>
    /// Try get the <see cref="LastNewVersionClipboardAI" /> version value.
    /// </summary>
    /// <returns><c>true</c> if the operation succeeded, otherwise <c>false</c>.</returns>
    bool TryGet(out string? lastClipboardAIVersion);

    /// <summary>
    /// Try save the <see cref="LastNewVersionClipboardAI" /> version value.
    /// </summary>
    /// <param name="lastClipboardAIVersion">Version to be saved.</param>
    /// <returns><c>true</c> if the operation succeeded, otherwise <c>false</c>.</returns>
    bool TrySet(string lastClipboardAIVersion);
}
