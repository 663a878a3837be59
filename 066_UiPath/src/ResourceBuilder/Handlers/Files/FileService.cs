using System.Net.Http.Headers;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Handlers.Files;

/// <summary>
/// Reads resource files from the address that their request or definition names, with the
/// request's access token; a failed download is tried again as often as the request says.
/// </summary>
public class FileService(IHttpClientFactory httpClientFactory, ILogger<FileService> logger) : IFileService
{
    public async Task<Stream> GetFileAsync(FileRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return await DownloadAsync(request.ExternalUrl, request.AccessToken, cancellationToken);
            }
            catch (HttpRequestException exception) when (attempt < request.RetryDownloadCount)
            {
                logger.LogWarning(exception, "Download of file {FileKey} failed on attempt {Attempt}; trying again", request.FileKey, attempt);
                await Task.Delay(request.RetryDownloadInterval, cancellationToken);
            }
        }
    }

    public async Task<HashSet<string>> UnreadableFilesAsync(FileDefinition[] referencedFiles, CancellationToken cancellationToken = default)
    {
        var unreadable = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        foreach (var file in referencedFiles ?? [])
        {
            try
            {
                await using var _ = await DownloadAsync(file.Url, null, cancellationToken);
            }
            catch (Exception exception) when (exception is HttpRequestException or InvalidOperationException or UriFormatException)
            {
                logger.LogWarning(exception, "File {FileKey} cannot be read from {Url}", file.Key, file.Url);
                unreadable.Add(file.Key);
            }
        }

        return unreadable;
    }

    private async Task<Stream> DownloadAsync(string url, string? accessToken, CancellationToken cancellationToken)
    {
        using var client = httpClientFactory.CreateClient(nameof(FileService));
        using var request = new HttpRequestMessage(HttpMethod.Get, url);
        if (!string.IsNullOrEmpty(accessToken))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }

        using var response = await client.SendAsync(request, cancellationToken);
        response.EnsureSuccessStatusCode();
        var content = new MemoryStream();
        await response.Content.CopyToAsync(content, cancellationToken);
        content.Position = 0;
        return content;
    }
}
