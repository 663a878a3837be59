namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    /// <summary>
    /// The adapter's configuration labels (Resources.resx).
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
            => resourceMan ??= new global::System.Resources.ResourceManager("UiPath.IdentityServer.Directory.SCIM.Read.Resources", typeof(Resources).Assembly);

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string AuthenticationTypeLabel => ResourceManager.GetString("AuthenticationTypeLabel", Culture);

        internal static string UsernameLabel => ResourceManager.GetString("UsernameLabel", Culture);

        internal static string SecretLabel => ResourceManager.GetString("SecretLabel", Culture);

        internal static string ScimUrlLabel => ResourceManager.GetString("ScimUrlLabel", Culture);
    }
}
