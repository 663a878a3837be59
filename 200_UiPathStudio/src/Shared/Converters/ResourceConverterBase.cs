/*
 * Base for converters that turn a binding value or the converter parameter into a resource of type
 * T looked up by key. Convert builds the key with GetSearchString, fetches the resource with
 * GetResource and reshapes it with Map. Any exception is logged and returns null. The locator
 * reads the application resources (parameterless constructor) or the dictionary at ResourceUri,
 * and it is replaced each time ResourceUri is set.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;
using UiPath.Studio.App.Desktop.Resources;

namespace UiPath.Studio.Shared.Converters
{
    public abstract class ResourceConverterBase<T> : IValueConverter
    {
        private ResourceLocator _resourceLocator;
        private Uri _resourceUri;
        
        /// <summary>
        /// Setting ResourceUri here calls the virtual OnResourceUriChanged, so subclass overrides
        /// run before the subclass's own constructor body.
        /// </summary>
        protected ResourceConverterBase(Uri resourceUri)
        {
            ResourceUri = resourceUri;
        }

        protected ResourceConverterBase()
        {
            _resourceLocator = new ResourceLocator();
        }

        public Uri ResourceUri
        {
            get => _resourceUri;
            set
            {
                _resourceUri = value;
                OnResourceUriChanged(value);
            }
        }
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // Returns null only when both inputs are null. When just one is null, the other
                // one supplies the key.
                if (parameter == null && value == null)
                {
                    return null;
                }

                var searchString = GetSearchString(value, parameter);
                var resource = GetResource(searchString);

                return Map(resource);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        /// <summary>
        /// By default the resource is returned as is, and a missing key gives default(T).
        /// Subclasses override this to reshape the resource.
        /// </summary>
        protected virtual object Map(T resource)
        {
            return resource;
        }
        
        protected virtual void OnResourceUriChanged(Uri uri)
        {
            _resourceLocator = new ResourceLocator(uri);
        }

        protected virtual string GetSearchString(object value, object parameter)
        {
            // The parameter wins over the value. For example, value "Error" with parameter "Warn"
            // looks up "Warn".
            var searchString = parameter?.ToString() ?? value.ToString();
            return searchString;
        }

        protected virtual T GetResource(string searchString)
        {
            return _resourceLocator.GetFromKey<T>(searchString);
        }
    }
}
