/*
 * Contract that checks a process and an element for a browser match and builds an IBrowser from an
 * element.
 */
namespace UiPath.WebAppDotNetHook
{
    interface IBrowserDefinition
    {
        bool ProcessCouldContainBrowsers();
        bool Matches(IVisual element);
        IBrowser CreateBrowser(IVisual element);
    }
}
