/*
 * Holds HTTP reader settings: timeouts set in whole seconds, default 5, read as TimeSpans computed
 * on each access, plus per-service scope strings defaulting to "general".
 */
using System;

namespace UiPath.ResourceBuilder.Configurations;

public class HttpReaderOptions
{
    public TimeSpan TranslationsReaderHttpTimeout => TimeSpan.FromSeconds(TranslationsReaderHttpTimeoutSeconds);
    public int TranslationsReaderHttpTimeoutSeconds { get; set; } = 5;

    public TimeSpan HttpMetadataTimeout => TimeSpan.FromSeconds(MetadataReaderHttpTimeoutSeconds);
    public int MetadataReaderHttpTimeoutSeconds { get; set; } = 5;
    public string MetadataServiceScope { get; set; } = "general";
    public string TranslationsServiceScope { get; set; } = "general";
}
