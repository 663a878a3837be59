using UiPath.Studio.App.Wrappers;
using UiPath.Studio.Contracts.Wrappers;

namespace UiPath.Studio.WebViewPanels.BrowserPlatform;

/// <summary>
/// The named mutexes of the web view panels, kept apart from other mutexes of the studio by their prefix.
/// </summary>
internal sealed class WebViewPanelsMutexFactory : IMutexFactory
{
    private const string NamePrefix = "UiPath.Studio.WebViewPanels.";

    private readonly MutexFactory _mutexFactory = new MutexFactory();

    public IMutex Create(bool initiallyOwned, string name, ref bool createdNew)
        => _mutexFactory.Create(initiallyOwned, NamePrefix + name, ref createdNew);
}
