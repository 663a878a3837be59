/*
 * Holds the per-feature configuration sections. Each property is tagged with a ServerConfig
 * attribute naming the server configuration key it corresponds to. NetSuiteConfig and ConcurConfig
 * start as new default instances, while the other sections stay null until assigned.
 */
using UiPath.Semantic.Activities.Attributes;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;

namespace UiPath.Semantic.Activities.Models;

internal class ServerConfigurations
{
    [ServerConfig(ServerConfigurationKey.ApplicationScreenshotDefinition)] 
    public AppScreenshotDefinitions ApplicationScreenshotDefinition { get; set; }
    
    [ServerConfig(ServerConfigurationKey.GoogleSheets)]
    public GoogleSheetsConfig GoogleSheets { get; set; }
    
    [ServerConfig(ServerConfigurationKey.WorkdayConfig)]
    public WorkdayConfig WorkdayConfig { get; set; }
    
    [ServerConfig(ServerConfigurationKey.PdfViewers)]
    public PdfViewerDefinitions PdfViewers { get; set; }
    
    [ServerConfig(ServerConfigurationKey.AuthConfig)]
    public AuthConfig AuthConfig { get; set; }
    
    [ServerConfig(ServerConfigurationKey.SAPConfig)]
    public SapConfiguration SAPConfig { get; set; }
    
    [ServerConfig(ServerConfigurationKey.DOMExtractorConfig)]
    public DOMExtractorConfig DOMExtractorConfig { get; set; }
    
    /// <summary>
    /// The default instance lets readers of this section get an object even when nothing assigns
    /// it.
    /// </summary>
    [ServerConfig(ServerConfigurationKey.NetSuiteConfig)]
    public NetSuiteConfig NetSuiteConfig { get; set; } = new NetSuiteConfig();
    
    [ServerConfig(ServerConfigurationKey.ConcurConfig)]
    public ConcurConfig ConcurConfig { get; set; } = new ConcurConfig();
}
