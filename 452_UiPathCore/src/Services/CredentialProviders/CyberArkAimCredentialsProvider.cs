/*
 * Reads robot credentials from a CyberArk AIM vault through the NetPasswordSDK, using an
 * application id, safe and folder fixed at construction. Both lookups build a PSDKPasswordRequest
 * from the vault parameters and run the SDK call inside GetResultAsync. GetResultAsync turns a
 * PSDKException into a logged error and a default result, so a failed lookup yields a pair of
 * nulls or false instead of throwing. Setting a credential always throws, and removal does
 * nothing.
 */
using CyberArk.AIM.NetPasswordSDK;
using CyberArk.AIM.NetPasswordSDK.Exceptions;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Core.Extensions;
using UiPath.Core.Resources;

namespace UiPath.Core.Services.CredentialProviders
{
    public class CyberArkAimCredentialsProvider : ICredentialsProvider
    {
        private readonly string _appplicationId;
        private readonly string _safe;
        private readonly string _folder;

        /// <summary>
        /// Written to by GetResultAsync when the SDK raises a PSDKException.
        /// </summary>
        public Castle.Core.Logging.ILogger Logger { get; set; }

        public CyberArkAimCredentialsProvider(string appplicationId, string safe, string folder)
        {
            _appplicationId = appplicationId;
            _safe = safe;
            _folder = folder;
        }

        public Task<KeyValuePair<string, string>> GetCredentialAsync(VaultParameters vaultParameters)
        {
			return GetResultAsync(() =>
			{
				// The SDK call is synchronous and its result is wrapped in a completed task; the
				// returned key is the caller's user name, not a value read from the vault.
				var password = PasswordSDK.GetPassword(BuildPasswordRequest(vaultParameters));
				return Task.FromResult(new KeyValuePair<string, string>(vaultParameters.UserName, password.Content));
			});
        }

		public Task SetCredentialAsync(CredentialInputParameters parameters)
		{
			throw new System.NotImplementedException(ErrorMessages.CyberarkCredentialsNotEditable);
		}

		public Task RemoveCredentialAsync(CredentialInputParameters parameters)
		{
			// remove is not implemented, just return false
			return Task.FromResult(false);
		}

		public Task<bool> HasCredentialAsync(VaultParameters vaultParameters)
		{
			return GetResultAsync(() =>
			{
				// Only the absence of a PSDKException matters here; the password that comes back
				// is discarded.
				PasswordSDK.GetPassword(BuildPasswordRequest(vaultParameters));
				return Task.FromResult(true);
			});
		}

		/// <summary>
		/// Because the callers' delegates call the SDK synchronously, the SDK call runs inside the
		/// try. Only PSDKException is caught, and any other exception propagates. On failure the
		/// result is default(T): a pair of nulls for GetCredentialAsync and false for
		/// HasCredentialAsync.
		/// </summary>
		private Task<T> GetResultAsync<T>(System.Func<Task<T>> getResult)
		{
			try
			{
				return getResult();
			}
			catch (PSDKException ex)
			{
				Logger.Error(ex);
			}

			return Task.FromResult(default(T));
		}

		private PSDKPasswordRequest BuildPasswordRequest(VaultParameters vaultParameters)
		{
			var request = new PSDKPasswordRequest { AppID = _appplicationId, Safe = _safe, Folder = _folder };

			// With null parameters the request goes out with no Object set.
			if(vaultParameters != null)
			{
				// check if the username contains the domain, in case it includes it, cyberark will not 
				// recognize the object, in this case we need to replace the '\' with '-'
				if (vaultParameters.UserName.Contains(@"\"))
				{
					request.Object = vaultParameters.UserName.Replace('\\', '-');
				}
				else
				{
					// A user name without a domain is prefixed with the machine name: machine "M1"
					// and user "bot" give "M1-bot".
					request.Object = $"{vaultParameters.MachineName}-{vaultParameters.UserName}";
				}
			}

			return request;
		}
	}
}
