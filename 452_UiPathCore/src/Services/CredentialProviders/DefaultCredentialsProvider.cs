/*
 * Keeps robot credentials in the application's own store by delegating to RobotCredentialsManager,
 * keyed by VaultParameters.Identifier for reads and CredentialInputParameters.RobotId for writes.
 * Reads unprotect the stored password before returning it with the user name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Core.Extensions;

namespace UiPath.Core.Services.CredentialProviders
{
	public class DefaultCredentialsProvider : ICredentialsProvider
	{
		private readonly RobotCredentialsManager _robotCredentialsManager;

		public DefaultCredentialsProvider(RobotCredentialsManager robotCredentialsManager)
		{
			_robotCredentialsManager = robotCredentialsManager;
		}

		public async Task<KeyValuePair<string, string>> GetCredentialAsync(VaultParameters vaultParameters)
		{
			// When no record exists, the default pair, with both strings null, is returned.
			var result = default(KeyValuePair<string, string>);
			var credentials = await _robotCredentialsManager.GetByIdOrDefaultAsync(vaultParameters.Identifier);

			if (credentials != null)
			{
				result = new KeyValuePair<string, string>(credentials.UserName, credentials.Password.Unprotect());
			}

			return result;
		}

		public async Task SetCredentialAsync(CredentialInputParameters parameters)
		{
			await _robotCredentialsManager.SetCredentialAsync(parameters.RobotId, parameters.UserName, parameters.Password);
		}

		public async Task RemoveCredentialAsync(CredentialInputParameters parameters)
		{
			// The row is deleted by robot id; a later SetCredentialAsync for the same robot
			// revives that row instead of inserting a new one.
			await _robotCredentialsManager.DeleteAsync(parameters.RobotId);
		}

		public async Task<bool> HasCredentialAsync(VaultParameters vaultParameters)
		{
			// Uses the same lookup as GetCredentialAsync but skips unprotecting the password.
			return await _robotCredentialsManager.GetByIdOrDefaultAsync(vaultParameters.Identifier) != null;
		}
	}
}
