/*
 * Settings passed to IFileService.GetFileAsync: which file, from which service and URL, an
 * optional token, and retries defaulting to 3 attempts at 2-second intervals.
 */
namespace UiPath.ResourceBuilder.Handlers.Files;

public class FileRequest
{
    public required string FileKey { get; set; }
    public required string ServiceName { get; set; }
    public required string ExternalUrl { get; set; }
    public string? AccessToken { get; set; }
    public bool HasAccessToken => !string.IsNullOrEmpty(this.AccessToken);
    public int RetryDownloadCount { get; set; } = 3;
    public TimeSpan RetryDownloadInterval { get; set; } = TimeSpan.FromSeconds(2);
}
