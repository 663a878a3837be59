using System.Globalization;
using System.Resources;

namespace UiPath.Orchestrator.Resources.Server
{
    /// <summary>
    /// The server's localized texts (Resource.resx beside this file; only the texts used here).
    /// </summary>
    public class Resource
    {
        private static ResourceManager _resourceManager;

        public static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Orchestrator.Resources.Server.Resource", typeof(Resource).Assembly);

        /// <summary>
        /// The culture the texts are read in; null reads them in the current UI culture.
        /// </summary>
        public static CultureInfo Culture { get; set; }
    }
}
