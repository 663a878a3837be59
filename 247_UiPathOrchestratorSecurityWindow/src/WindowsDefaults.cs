/*
 * Scheme name, display name and callback path used when registering without explicit values.
 */
namespace UiPath.Orchestrator.Security.Windows.Authentication
{
	public static class WindowsDefaults
	{
		public const string DisplayName = "Windows";
		public const string AuthenticationScheme = "UiPath.Windows";
		public const string CallbackPath = "/windows_login_callback";
	}
}
