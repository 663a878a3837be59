/*
 * Fills in options left unset after user configuration, once for each scheme name. It first takes
 * the data protection provider from dependency injection, then builds the state format from a
 * protector. The protector's purposes combine the handler type, the scheme name and a version, so
 * state protected for one scheme will not unprotect under another.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Security.Windows.Authentication
{
	public class WindowsPostConfigureOptions : IPostConfigureOptions<WindowsAuthenticationOptions>
	{
		private const string VersionSubPurposeForDataProtector = "v1";

		private readonly IDataProtectionProvider _dataProtectionProvider;

		public WindowsPostConfigureOptions(IDataProtectionProvider dataProtection)
		{
			_dataProtectionProvider = dataProtection;
		}

		public void PostConfigure(string name, WindowsAuthenticationOptions options)
		{
			if (options.DataProtectionProvider == null)
			{
				options.DataProtectionProvider = _dataProtectionProvider;
			}

			// A StateDataFormat supplied by the caller is kept; a format is only built when none
			// is set.
			if (options.StateDataFormat == null)
			{
				var provider = options.DataProtectionProvider;
				var dataProtector = provider.CreateProtector(
					typeof(WindowsAuthenticationHandler).FullName,
					name,
					VersionSubPurposeForDataProtector);

				options.StateDataFormat = new PropertiesDataFormat(dataProtector);
			}
		}
	}
}
