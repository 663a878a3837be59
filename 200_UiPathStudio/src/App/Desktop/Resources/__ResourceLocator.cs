/*
 * Fetches typed resources by key from a WPF ResourceDictionary. A locator built from a URI takes
 * its dictionary from a static cache shared by every instance, so the dictionary for each URI is
 * loaded only once. A locator built without a URI reads the running application's resources.
 * GetFromKey returns default(T) for a missing key, a wrong type or any other exception.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using Microsoft.Win32;

namespace UiPath.Studio.App.Desktop.Resources
{
    public class ResourceLocator
    {
        /// <summary>
        /// Maps a resource URI to its loaded dictionary and lives for the whole process, so later
        /// locators for the same URI reuse the dictionary.
        /// </summary>
        private static readonly Dictionary<Uri, ResourceDictionary> _uriToResourceDictionaries
            = new Dictionary<Uri, ResourceDictionary>();

        private readonly ResourceDictionary _resourceDictionary;
        
        public ResourceLocator(Uri resourceUri)
        {
            _uriToResourceDictionaries.TryGetValue(resourceUri, out _resourceDictionary);

            if (_resourceDictionary == null)
            {
                _resourceDictionary = new ResourceDictionary { Source = resourceUri };
                _uriToResourceDictionaries[resourceUri] = _resourceDictionary;
            }
        }

        public ResourceLocator()
        {
            // With no current Application, an empty dictionary is used and every lookup returns
            // default(T).
            _resourceDictionary = Application.Current?.Resources ?? new ResourceDictionary();
        }
        
        public T GetFromKey<T>(string key)
        {
            try
            {
                if (!_resourceDictionary.Contains(key))
                {
                    return default(T);
                }

                var resource = (T)_resourceDictionary[key];

                // Freezes the resource when possible, which makes it read-only and usable from
                // other threads.
                if (resource is Freezable freezableResource && freezableResource.CanFreeze)
                {
                    freezableResource.Freeze();
                }

                return resource;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return default(T);
            }
        }
    }
}
