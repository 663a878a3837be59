using System.Globalization;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Resources.Util
{
    /// <summary>
    /// Turns a resource name and its arguments into the localized text.
    /// </summary>
    public static class Translator
    {
        /// <summary>
        /// The resource's text in the current UI culture, formatted with the parameters; null when
        /// the resource has no text.
        /// </summary>
        public static string Translate(string resource, params object[] parameters)
            => TranslateToCulture(CultureInfo.CurrentUICulture, resource, parameters);

        /// <summary>
        /// The resource's text in the culture, formatted with the parameters; null when the
        /// resource has no text.
        /// </summary>
        public static string TranslateToCulture(CultureInfo cultureInfo, string resource, params object[] parameters)
        {
            var text = Resource.ResourceManager.GetString(resource, cultureInfo);
            return text == null || parameters == null || parameters.Length == 0
                ? text
                : string.Format(cultureInfo, text, parameters);
        }
    }
}
