/*
 * Stores a resource key and its format arguments at creation and puts off translation until
 * ToString runs. Each ToString call then uses the UI culture current at that moment.
 */
using System.Collections.Concurrent;
using System.Globalization;

namespace UiPath.ResourceBuilder.Localization
{
    public sealed class LocalizableMessage
    {
        private readonly object[] _parameters;
        private readonly string _resource;

        private LocalizableMessage(string resource, object[] parameters)
        {
            _resource = resource;
            _parameters = parameters;
        }

        public static LocalizableMessage Create(string resource, params object[] parameters)
        {
            return new LocalizableMessage(resource, parameters);
        }

        /// <summary>
        /// Translates at once, so the text is fixed to the culture in effect at this call.
        /// </summary>
        public static string CreateString(string resource, params object[] parameters)
        {
            return Create(resource, parameters).ToString();
        }

        public override string ToString()
        {
            // Uses CurrentUICulture for the lookup culture.
            return Translator.TranslateToCulture(CultureInfo.CurrentUICulture, _resource, _parameters);
        }
    }
}
