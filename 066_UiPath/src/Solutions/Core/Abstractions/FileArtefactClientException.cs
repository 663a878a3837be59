/*
 * Exception that carries a URL alongside its message.
 */
namespace UiPath.Solutions.Core.Abstractions;

public class FileArtefactClientException(string url, string message) : Exception(message)
{
    public string Url { get; set; } = url;
}
