/*
 * Keys naming server-side configuration sections, mostly per-application settings; None is the
 * zero default.
 */
namespace UiPath.Semantic.Activities.Enums;

internal enum ServerConfigurationKey
{
    None,
    ApplicationScreenshotDefinition,
    GoogleSheets,
    WorkdayConfig,
    PdfViewers,
    SAPConfig,
    AuthConfig,
    DOMExtractorConfig,
    NetSuiteConfig,
    ConcurConfig,
    BambooHrConfig,
    DynamicsConfig
}
