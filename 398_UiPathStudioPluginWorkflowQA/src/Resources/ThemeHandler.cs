/*
 * Registers this assembly's BaseIcons.xaml resource dictionary with the icons service, addressed
 * by a WPF pack URI built from the executing assembly.
 */
using System;
using System.Reflection;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.QA.Resources
{
    internal static class ThemeHandler
    {
        internal static void RegisterResources(IResourceIconsService resourceIconsService)
        {
            var uri = new Uri($"pack://application:,,,/{Assembly.GetExecutingAssembly()};component/Resources/BaseIcons.xaml");
            resourceIconsService.AddResourceUri(uri);
        }
    }
}
