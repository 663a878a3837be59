/*
 * Extends endpoint URIs with an escaped id, an extra path segment or a single query parameter,
 * each returning a new Uri.
 */
using System;

namespace UiPath.Orchestrator.Analytics.Core.Sisense;

public static class SisenseApiHelperUriExtensions
{
    public static Uri AddFragment(this Uri baseUri, string fragment) => new(baseUri, $"{fragment}/");

    public static Uri WithId(this Uri baseUri, string id, bool trailingSlash = true) => new(baseUri, $"{Uri.EscapeDataString(id)}{(trailingSlash ? "/" : string.Empty)}");

    /// <summary>
    /// Any existing query is replaced, and only the value is escaped.
    /// </summary>
    public static Uri Query(this Uri baseUri, string key, string value) => new UriBuilder(baseUri) { Query = key + "=" + Uri.EscapeDataString(value) }.Uri;
}
