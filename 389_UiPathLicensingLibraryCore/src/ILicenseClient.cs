/*
 * Internal contract for the server calls: activate, deactivate and allocate. ActivateAsync and
 * AllocateAsync return strings. Every call takes a service URL, optional proxy settings and a
 * cancellation token, and the signatures mirror the online methods of ILicenseLibrary.
 */
using UiPath.Licensing.Library.Core.Models;

using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Licensing.Library.Core
{
	internal interface ILicenseClient
	{
		Task<string> ActivateAsync(
			string serviceUrl,
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
			ProxySettings proxySettings = null,
			string supportedSubscriptionCodesRegex = null,
			CancellationToken ct = default);

		Task DeactivateAsync(
			string serviceUrl,
			string code,
			IDictionary<string, string> licensingModelData,
			string email = null,
			IDictionary<string, string> metadata = null,
			ProxySettings proxySettings = null,
			CancellationToken ct = default);

		Task<string> AllocateAsync(
			string serviceUrl,
			string email,
			LicenseAllocationRequest licenseAllocationRequest,
			ProxySettings proxySettings = null,
			CancellationToken ct = default);
    }
}
