/*
 * Holds nullable settings for a base address template, a fallback address and a client name.
 */
#nullable enable

namespace UiPath.Platform.PlatformApimHttpClientFactory;

public class PlatformClientViaApimOptions
{
    public string? BaseAddress { get; set; }
    public string? FallbackAddress { get; set; }
    public string? ClientName { get; set; }
}
