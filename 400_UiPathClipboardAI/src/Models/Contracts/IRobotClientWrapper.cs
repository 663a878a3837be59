
/*
 * Gets an access token asynchronously, optionally forcing a refresh, with cancellation.
 */
namespace UiPath.ClipboardAI.Models.Contracts;

internal interface IRobotClientWrapper
{
    Task<string> GetAccessTokenAsync(bool refresh, CancellationToken token);
}
