/*
 * Extension helpers that turn robot settings into a trace level, a ConnectionInfo and a connection
 * type.
 */
using System.Diagnostics;
using UiPath.Models.Service;

namespace UiPath.Service.Settings
{
	public static class IRobotSettingsExtensions
	{
		public static SourceLevels GetInternalTraceLevel(this IRobotSettings settings)
		{
			// Low-level tracing raises the internal level from Error to Information.
			return settings.LowLevelTracing ? SourceLevels.Information : SourceLevels.Error;
		}

		public static ConnectionInfo GetConnectionInfo(this IRobotSettings settings)
		{
			var connection = settings.ConnectionSettings;
			return new ConnectionInfo(connection.MachineKey, connection.OrchestratorUrl, connection.ClientSecret, connection.PreIssuedMachineAccessToken)
			{
				BaseServiceUrl = connection.BaseServiceUrl,
				ApiVersionsOverride = connection.ApiVersionsOverride
			};
		}

		public static ConnectionType GetConnectionType(this IConnectionSettings settings)
		{
			// A licence key is checked first. When both a key with a URL and a valid connection
			// string are set, the result is LicenseKey. When neither is valid, the result is
			// Undefined.
			if (new ConnectionInfoLicenceKey(settings.MachineKey, settings.OrchestratorUrl).IsValid())
				return ConnectionType.LicenseKey;
			if (new ConnectionInfoConnectionString(settings.ConnectionString).IsValid())
				return ConnectionType.ConnectionString;
			return ConnectionType.Undefined;
		}

		public static bool UsingConnectionString(this IConnectionSettings settings)
			=> settings.GetConnectionType() == ConnectionType.ConnectionString;
	}
}
