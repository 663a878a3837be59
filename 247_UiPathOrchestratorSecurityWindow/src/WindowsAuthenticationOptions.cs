/*
 * Options for the Windows callback handler, adding the format that protects state during the round
 * trip.
 */
using Microsoft.AspNetCore.Authentication;

namespace UiPath.Orchestrator.Security.Windows.Authentication
{
	public class WindowsAuthenticationOptions : RemoteAuthenticationOptions
	{
		public ISecureDataFormat<AuthenticationProperties> StateDataFormat { get; set; }
	}
}
