/*
 * Carries out the online license lifecycle against the licensing service. Activation and update
 * fetch activation data for a code and store it locally. Release deactivates the license remotely
 * and then erases the local copy, and allocation gets a new license code from a floating feed
 * without storing it. Activation and allocation refuse to run when a license is already
 * registered, while release and update require one. Remote calls send the user and machine
 * identifiers, and every call except allocation also sends the collected metadata; storing goes
 * through StoreLicense, which erases the local license when a store fails.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;
using UiPath.Licensing.Library.Extended.Exceptions;
using UiPath.Licensing.Library.Extended.Properties;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Handles online licensing scenarios
    /// </summary>
    internal class OnlineLoader
    {
        private readonly ILicenseLibrary _licenseLibrary;
        private readonly LicenseHandler _licenseHandler;
        private readonly ILicenseLibraryLogger _logger;
        private readonly ILicensingModelDataProvider _licensingModelDataProvider;

        /// <summary>
        ///     Constructs an online loader
        /// </summary>
        public OnlineLoader(ILicenseLibrary licenseLibrary, LicenseHandler licenseHandler, TenantConfig tenantConfig)
        {
            _licenseLibrary = licenseLibrary;
            _licenseHandler = licenseHandler;
            _logger = tenantConfig.Logger;
            _licensingModelDataProvider = new LicensingModelDataProvider(tenantConfig);
        }

        /// <summary>
        ///     Calls the licensing service for activation
        /// </summary>
        /// <param name="licenseCode">code corresponding to the license</param>
        /// <param name="email">email corresponding to the user</param>
        /// <param name="userMetadata">metadata provided by the user</param>
        /// <param name="proxySettings">proxy configuration available</param>
        public async Task ActivateAsync(string licenseCode, string? email, IDictionary<string, string> userMetadata, ProxySettings? proxySettings)
        {
            try
            {
                _logger.Info("Handling online activation request with : email:" + email + " licenseCode:" +
                             licenseCode.CensorLicenseCode());
                // Checking first means activation never overwrites an existing license; that
                // license has to be released or deactivated before activating again.
                if (await _licenseHandler.IsRegisteredAsync())
                {
                    _logger.Info("A license already exists, must deactivate first");
                    throw new LicenseAlreadyActivatedException();
                }

                // Waits for the background metadata collection to finish before the service is
                // called.
                var metadata = await MetadataProvider.Instance.MergeAsync(userMetadata);
                var licensingModelData = _licensingModelDataProvider.LicensingModelData();

                var activationData = await _licenseLibrary.GetActivationDataAsync(Resources.ActivationURL,
                    licenseCode, licensingModelData, email, metadata, proxySettings);

                await StoreLicense(activationData);
                _logger.Info (
                    "Handled online activation request with : email: " +
                    email + " licenseCode: " + licenseCode.CensorLicenseCode());
            }
            catch (CustomCommunicationException e)
            {
                // Only communication failures get this extra log of status, reason and body. Other
                // exceptions pass through without being logged at this level.
                _logger.Error (
                    await GetDetails(e));
                throw;
            }
        }

        /// <summary>
        ///     Parses the HttpResponseMessage from a LicensingCommunication exception
        /// </summary>
        /// <param name="e">LicenseException to be parsed</param>
        /// <returns>String with details</returns>
        private static async Task<string> GetDetails(CustomCommunicationException e)
        {
            string contentToBeDisplayed;
            try
            {
                var content = await e.Response.Content.ReadAsStringAsync();
                // The body is cut to at most 2000 characters. A 5000-character body logs its first
                // 2000, and a 300-character body is logged in full.
                int maxLength = Math.Min(content.Length, 2000);
                contentToBeDisplayed = content.Substring(0, maxLength);
            }
            catch (Exception)
            {
                // If reading the body fails, the returned message still includes the status code
                // and reason phrase.
                contentToBeDisplayed = "Error getting content, HttpResponseMessage might have been disposed.";
            }

            return "Error message:" + e.Message + "; Status Code:" + e.Response.StatusCode +
                   "; Response:" + e.Response.ReasonPhrase + "; Content:" + contentToBeDisplayed;
        }

        /// <summary>
        ///     Releases the floating license
        /// </summary>
        /// <param name="proxySettings">proxy settings available</param>
        public async Task ReleaseAsync(ProxySettings? proxySettings)
        {
            _logger.Info("Handling release online.");
            // Metadata is awaited before the registration check, so a release without a license
            // still waits for collection to finish before it throws NotLicensedException.
            var metadata = await MetadataProvider.Instance.GetMetadataAsync();

            if (!await _licenseHandler.IsRegisteredAsync())
            {
                _logger.Info("No license available skipping deactivation update license request");
                throw new NotLicensedException();
            }

            // The code is read from the full stored license, not from its summary.
            var licenseCode = (await _licenseHandler.GetLicenseAsync()).LicenseCode;
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();

            await _licenseLibrary.DeactivateAsync(Resources.ActivationURL,
                licenseCode, licensingModelData,
                email: null, metadata, proxySettings);

            // The local license is erased only after the service has accepted the deactivation. If
            // DeactivateAsync throws, the local license stays.
            await _licenseHandler.EraseLocalLicenseAsync();
            _logger.Info("Handled release online.");
        }

        /// <summary>
        ///     Updates an existing license the heartbeat feature is based on this call
        /// </summary>
        /// <param name="userMetadata">metadata provided by the user</param>
        /// <param name="proxySettings">proxy configuration available</param>
        public async Task UpdateAsync(IDictionary<string, string> userMetadata, ProxySettings? proxySettings)
        {
            var metadata = await MetadataProvider.Instance.MergeAsync(userMetadata);

            // The state is logged before the check, so it appears in the log even when the update
            // is refused.
            _logger.Info(string.Format("Handling online update license request with current state :{0}", await _licenseHandler.GetRegistrationStateAsync()));
            if (!await _licenseHandler.IsRegisteredAsync())
            {
                _logger.Info("No license available skipping online update license request");
                throw new NotLicensedException();
            }

            var licenseCode = (await _licenseHandler.GetLicenseAsync()).LicenseCode;
            var licensingModelData = _licensingModelDataProvider.LicensingModelData();

            // Update reuses the activation endpoint with the stored code and no email, and the
            // returned data replaces the stored license through StoreLicense.
            var activationData = await _licenseLibrary.GetActivationDataAsync(Resources.ActivationURL,
                licenseCode, licensingModelData,
                email: null, metadata, proxySettings);

            await StoreLicense(activationData);
        }

        /// <summary>
        ///     Allocates a license on a floating feed.
        /// </summary>
        public async Task<string> AllocateAsync(string? email, LicenseAllocationRequest licenseAllocationRequest, ProxySettings? proxySettings)
        {
            _logger.Info(
                $"Handling allocate online with email {email} and type {licenseAllocationRequest.Product}/{licenseAllocationRequest.LicenseType}.");
            if (await _licenseHandler.IsRegisteredAsync())
            {
                _logger.Info("A license already exists, must deactivate first");
                throw new LicenseAlreadyActivatedException();
            }

            // Allocation calls the licensing URL, not the activation URL, and only returns the new
            // code. Nothing is stored, so a license exists locally only after the code is
            // activated.
            var licenseCode =
                await _licenseLibrary.AllocateAsync(Resources.LicensingURL, 
                    email, licenseAllocationRequest, proxySettings);
            _logger.Info("Handled allocate online with license code " + licenseCode.CensorLicenseCode() +
                         ".");
            return licenseCode;
        }

        /// <summary>
        /// Stores the activation data and erases the local license on any failure, so no license
        /// remains after a failed store. Licensing exceptions are rethrown unchanged, and all
        /// others become IncompatibleLicenseFormatException.
        /// </summary>
        private async Task StoreLicense(string activationData)
        {
            try
            {
                await _licenseHandler.StoreLicenseAsync(activationData);
            }
            catch (LicenseException)
            {
                await _licenseHandler.EraseLocalLicenseAsync(); //revert activation
                throw;
            }
            catch (Exception e)
            {
                await _licenseHandler.EraseLocalLicenseAsync(); //revert activation
                throw new IncompatibleLicenseFormatException(e);
            }
        }
    }
}
