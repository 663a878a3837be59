using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using UiPath.Shared;

namespace UiPath.Studio.App.Activity
{
    /// <summary>
    /// The icon dictionaries of the two themes: the activity packages' convention
    /// (themes/icons.xaml, themes/darkIcons.xaml) in this assembly.
    /// </summary>
    public static class IconPaths
    {
        public static string LightIconsUri => ThemeResources.PackUri("themes/icons.xaml");

        public static string DarkIconsUri => ThemeResources.PackUri("themes/darkIcons.xaml");
    }

    /// <summary>The theme and generic resource dictionaries that a workflow domain merges.</summary>
    public static class ResourcePaths
    {
        public static string LightThemeResourcesUri => ThemeResources.PackUri("themes/LightTheme.xaml");

        public static string DarkThemeResourcesUri => ThemeResources.PackUri("themes/DarkTheme.xaml");

        public static string GenericResourcesUri => ThemeResources.PackUri("themes/Generic.xaml");
    }

    /// <summary>Finds and merges resource dictionaries of this assembly by their pack URIs.</summary>
    public static class ThemeResources
    {
        private static readonly string s_assemblyName = typeof(ThemeResources).Assembly.GetName().Name;

        public static string PackUri(string relativePath) => $"pack://application:,,,/{s_assemblyName};component/{relativePath}";

        /// <summary>
        /// Merges the dictionary at the URI into the resources, once; a dictionary that isn't
        /// there is left out (false).
        /// </summary>
        public static bool TryMerge(ResourceDictionary resources, string uri)
        {
            if (resources == null || string.IsNullOrEmpty(uri))
            {
                return false;
            }

            var source = new Uri(uri);
            if (resources.MergedDictionaries.Any(d => d.Source == source))
            {
                return true;
            }

            try
            {
                resources.MergedDictionaries.Add(new ResourceDictionary { Source = source });
                return true;
            }
            catch (IOException e)
            {
                e.Trace($"The resource dictionary {uri} is not there");
                return false;
            }
        }
    }
}
