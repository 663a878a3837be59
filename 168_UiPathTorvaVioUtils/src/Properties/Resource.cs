using System.Globalization;
using System.Resources;

namespace UiPath.TorvaVio.Utils.Properties
{
    /// <summary>
    /// Strongly typed access to Resource.resx.
    /// </summary>
    internal static class Resource
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager =>
            s_resourceManager ??= new ResourceManager("UiPath.TorvaVio.Utils.Properties.Resource", typeof(Resource).Assembly);

        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// The RSA public key (XML form) that the service's replies are signed with.
        /// </summary>
        internal static string DUPublicKey => ResourceManager.GetString("DUPublicKey", Culture);
    }
}
