/*
 * Builds a cache-style key string for a target. For a browser it hashes "browser" plus the URL
 * trimmed to its path, and otherwise it hashes the application string. Empty input yields null.
 */
using System.Diagnostics;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Extensions;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services;

internal class KeyGeneratorService : IKeyGeneratorService
{
    public string GetKey(
        NBrowserType browserType,
        string? browserUrl,
        string? application)
    {
        bool isWeb = browserType != NBrowserType.None;
        var hashStr = browserUrl;

        try
        {
            // Query and fragment are dropped, so pages differing only in those share a key. A null
            // or unparsable URL throws, and the exception is traced at Information level, after
            // which the raw URL is kept.
            var url = new UriBuilder(browserUrl!).Uri.GetLeftPart(UriPartial.Path);
            hashStr = !string.IsNullOrEmpty(url) ? url : hashStr;
        }
        catch (Exception ex)
        {
            ex.Trace(TraceEventType.Information);
        }

        // For web targets the prefix keeps the value non-empty, so a key is produced even when the
        // URL is null.
        var key = GetKey(isWeb ? ("browser" + hashStr) : application!);
        return key;
    }

    private string? GetKey(string value)
        => !string.IsNullOrEmpty(value) ? value.GetNonRandomizedHashCode().ToString() : null;
}
