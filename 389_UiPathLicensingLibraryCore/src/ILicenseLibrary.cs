/*
 * Public contract of the licensing library. Online methods take a server URL, proxy settings and a
 * cancellation token. Offline methods only build request strings or process a response string,
 * with no URL or proxy. Each method that yields a LicenseInfo takes licensingModelData, the ids
 * that SecurityHelper checks the license against unless it is air-gapped.
 */
using UiPath.Licensing.Library.Core.Models;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System;

namespace UiPath.Licensing.Library.Core
{
	public interface ILicenseLibrary
	{
		/// <summary>
		/// Returns the parsed license. GetActivationDataAsync takes the same arguments but returns
		/// the raw string, which GetLicenseInfo accepts later.
		/// </summary>
		Task<LicenseInfo> ActivateAsync(
			string activateUrl,
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
			ProxySettings proxySettings = null,
			string supportedSubscriptionCodesRegex = null,
			CancellationToken ct = default);

		Task<string> GetActivationDataAsync(
			string activateUrl,
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
			ProxySettings proxySettings = null,
			string supportedSubscriptionCodesRegex = null,
			CancellationToken ct = default);

		Task DeactivateAsync(
			string activateUrl,
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
			ProxySettings proxySettings = null,
			CancellationToken ct = default);

		string GetOfflineActivationRequest(
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
            string supportedSubscriptionCodesRegex = null);

		/// <summary>
		/// Needs licensingModelData again because the response is validated the same way as online
		/// activation data.
		/// </summary>
		LicenseInfo ProcessOfflineActivationResponse(string response, IDictionary<string, string> licensingModelData);
		string GetOfflineDeactivationRequest(string code, IDictionary<string, string> licensingModelData, IDictionary<string, string> metadata = null);

        /// <summary>
        /// Kept for the old string type argument. Callers should pass a LicenseAllocationRequest,
        /// which carries product and license type.
        /// </summary>
        [Obsolete("License allocation using <type> parameter is obsolete. Call the new method with <licenseAllocationRequest> parameter instead.")]
        Task<string> AllocateAsync(
			string allocateUrl,
			string email,
			string type,
			ProxySettings proxySettings = null,
			CancellationToken ct = default);

		Task<string> AllocateAsync(
			string allocateUrl,
			string email,
			LicenseAllocationRequest licenseAllocationRequest,
			ProxySettings proxySettings = null,
			CancellationToken ct = default);
		/// <summary>
		/// Parses activation data the caller already holds, with the same signature and model-data
		/// checks as activation.
		/// </summary>
		LicenseInfo GetLicenseInfo(string activationData, IDictionary<string, string> licensingModelData);
	}
}
