/*
 * Init-only settings passed to a browser environment factory; null strings become empty when
 * mapped.
 */
namespace UiPath.Studio.BrowserPlatform
{
    public sealed record BrowserEnvironmentOptions
    {
        public string? AdditionalBrowserArguments { get; init; }
        public bool AreBrowserExtensionsEnabled { get; init; }
        public string? Language { get; init; }
    }
}
