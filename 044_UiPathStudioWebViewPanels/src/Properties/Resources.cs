using System.IO;

namespace UiPath.Studio.WebViewPanels.Properties;

/// <summary>The part's embedded files.</summary>
internal static class Resources
{
    /// <summary>The panel's JS API (WebViewPanelJsApi.js), with its source tags still in place.</summary>
    internal static string WebViewPanelJsApi => Read("UiPath.Studio.WebViewPanels.Properties.WebViewPanelJsApi.js");

    private static string Read(string name)
    {
        using var stream = typeof(Resources).Assembly.GetManifestResourceStream(name);
        using var reader = new StreamReader(stream);
        return reader.ReadToEnd();
    }
}
