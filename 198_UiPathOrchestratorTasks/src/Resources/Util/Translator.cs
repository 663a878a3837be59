using System.Globalization;
using System.Resources;

namespace UiPath.Orchestrator.Resources.Util
{
    /// <summary>
    /// Looks up the server's texts (Resources/Server/Resource.resx) in the current UI culture.
    /// </summary>
    public static class Translator
    {
        private static readonly ResourceManager ServerResources =
            new ResourceManager("UiPath.Orchestrator.Resources.Server.Resource", typeof(Translator).Assembly);

        /// <summary>
        /// The text of the key, formatted with the arguments when there are any; a key with no text
        /// comes back as it is.
        /// </summary>
        public static string Translate(string key, params object[] args)
        {
            var text = ServerResources.GetString(key, CultureInfo.CurrentUICulture) ?? key;
            return args.Length == 0 ? text : string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
