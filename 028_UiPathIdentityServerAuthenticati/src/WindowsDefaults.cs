/*
 * Constants for the Windows scheme: its display name, scheme key and callback path.
 */
namespace UiPath.IdentityServer.Authentication.Windows
{
    public static class WindowsDefaults
    {
        public const string DisplayName = "Windows";
        public const string AuthenticationScheme = "Windows.Scheme";
        public const string CallbackPath = "/windows_login_callback";
    }
}
