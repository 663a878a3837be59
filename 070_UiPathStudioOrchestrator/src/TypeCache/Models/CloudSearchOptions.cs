/*
 * Keyword and paging options for an activities search.
 */
namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public sealed class CloudSearchOptions
{
    public const int MaxChunk = 250;

    public string SearchedText { get; set; }

    public int Skip { get; set; }

    /// <summary>
    /// Defaults to MaxChunk; a value of zero or less leaves limit out of the URL.
    /// </summary>
    public int Limit { get; set; } = 250;
}
