/*
 * Implements the public licensing operations by delegating to one LicenseHandler, which reads and
 * writes the local license, and to an online and an offline loader built over the same
 * LicenseLibrary and handler. All three share the handler, so a license that a loader stores or
 * erases is what the next registration, summary or content query sees. Each operation logs what it
 * does and rethrows a LicenseException unchanged after logging it. Most operations wrap any other
 * exception in GenericLicenseException, but online update and allocation rethrow other exceptions
 * as they are. The proxy settings from the tenant configuration are passed to every online call.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Licensing.Library.Core;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.OperationStatus;
using UiPath.Licensing.Library.Core.Utilities;
using UiPath.Licensing.Library.Extended.Utilities;

namespace UiPath.Licensing.Library.Extended.Implementation
{
    /// <summary>
    ///     Licensing logic
    /// </summary>
    internal class LicenseProvider : ILicenseProvider
    {
        private readonly LicenseHandler _licenseHandler;
        private readonly ILicenseLibraryLogger _logger;
        private readonly OfflineLoader _offlineLoader;
        private readonly OnlineLoader _onlineLoader;
        /// <summary>
        /// Optional; a null value is forwarded to the online loader as it is.
        /// </summary>
        private readonly ProxySettings? _proxySettings;

        /// <summary>
        ///     Constructs a LicenseProvider
        /// </summary>
        /// <param name="tenantConfig">tenant configuration</param>
        internal LicenseProvider(TenantConfig tenantConfig)
        {
            _logger = tenantConfig.Logger;
            _proxySettings = tenantConfig.ProxySettings;
            // One library instance, created with IgnoreSupportedBundles set, is shared by the
            // handler and both loaders, so every component works through the same library
            // configuration and key provider.
            var licenseLibrary = new LicenseLibrary(new LicensingLibraryConfig { IgnoreSupportedBundles = true }, SecurityKeyProvider.Instance, tenantConfig.Logger);
            // The same handler instance is also given to both loaders below, which keeps
            // stored-license state consistent across all operations.
            _licenseHandler = new LicenseHandler(tenantConfig, licenseLibrary);
            _offlineLoader = new OfflineLoader(licenseLibrary, _licenseHandler, tenantConfig);
            _onlineLoader = new OnlineLoader(licenseLibrary, _licenseHandler, tenantConfig);
        }

        /// <inheritdoc />
        async Task<RegistrationState> ILicenseProvider.GetRegistrationStateAsync()
        {
            _logger.Info("Retrieving RegistrationState.");
            var registrationState = await _licenseHandler.GetRegistrationStateAsync();
            _logger.Info($"Retrieved RegistrationState value {registrationState}.");
            return registrationState;
        }

        async Task<Models.LicenseSummary> ILicenseProvider.GetLicenseSummaryAsync()
        {
            _logger.Info("Retrieving LicenseInfo.");
            var licenseSummary = await _licenseHandler.GetLicenseSummaryAsync();
            _logger.Info($"Retrieved LicenseInfo value {licenseSummary}.");
            return licenseSummary;
        }

        async Task ILicenseProvider.ActivateOnlineLicenseAsync(string licenseCode, string? email,
            IDictionary<string, string> userMetadata)
        {
            try
            {
                await _onlineLoader.ActivateAsync(licenseCode, email, userMetadata, _proxySettings);
            }
            catch (LicenseException e)
            {
                // A LicenseException already carries an OperationStatus, so a bare throw rethrows
                // it with its type and stack trace kept.
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                // Any other failure is logged and replaced by a GenericLicenseException built from
                // the original exception.
                throw new GenericLicenseException(e);
            }
        }

        Task<string> ILicenseProvider.AllocateOnlineLicenseAsync(string email, string type)
        {
            // Expects "product/licenseType". For "A/B" the request gets Product "A" and
            // LicenseType "B", and any part after a second slash is dropped. A value without a
            // slash makes split[1] throw IndexOutOfRangeException before any service call is made.
            var split = type.Split('/');
            var licenseAllocationRequest = new LicenseAllocationRequest {Product = split[0], LicenseType = split[1]};
            // The cast to the interface is needed because the overloads are explicit
            // implementations and cannot be called on this directly.
            return ((ILicenseProvider) this).AllocateOnlineLicenseAsync(email, licenseAllocationRequest);
        }

        Task<string> ILicenseProvider.AllocateOnlineLicenseAsync(string email,
            LicenseAllocationRequest licenseAllocationRequest)
        {
            try
            {
                return _onlineLoader.AllocateAsync(email, licenseAllocationRequest, _proxySettings);
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                // Unlike activation and release, unexpected failures here are rethrown unchanged
                // instead of being wrapped.
                throw;
            }
        }

        async Task ILicenseProvider.UpdateOnlineLicenseAsync(IDictionary<string, string> userMetadata)
        {
            try
            {
                _logger.Info("Handling update online operation.");
                await _onlineLoader.UpdateAsync(userMetadata, _proxySettings);
                _logger.Info("Handled update online.");
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                // As with allocation, failures that are not licensing exceptions keep their
                // original type.
                throw;
            }
        }

        async Task ILicenseProvider.ReleaseOnlineLicenseAsync()
        {
            try
            {
                await _onlineLoader.ReleaseAsync(_proxySettings);
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                // Release wraps unexpected failures the same way activation does.
                throw new GenericLicenseException(e);
            }
        }

        async Task ILicenseProvider.ActivateOfflineLicenseAsync(string certificate)
        {
            try
            {
                _logger.Info("Handling activate offline with certificate " + certificate);
                await _offlineLoader.ActivateOfflineLicenseAsync(certificate);
                _logger.Info("Handled activate offline.");
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                throw new GenericLicenseException(e);
            }
        }

        async Task<string> ILicenseProvider.GetOfflineActivationRequestAsync(string licenseCode, string email,
            IDictionary<string, string> userMetadata)
        {
            try
            {
                // Only a censored form of the license code is written to the log.
                _logger.Info(
                    $"Handling offline activation request with license code {licenseCode.CensorLicenseCode()} and email {email}.");
                var result = await _offlineLoader.GetOfflineActivationRequestAsync(licenseCode, email, userMetadata);
                _logger.Info("Handled offline activation request with result " + result);
                return result;
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                throw new GenericLicenseException(e);
            }
        }

        async Task<string> ILicenseProvider.GetOfflineUpdateRequestAsync(IDictionary<string, string> userMetadata)
        {
            try
            {
                _logger.Info("Handling offline update request.");
                var result = await _offlineLoader.GetOfflineUpdateRequestAsync(userMetadata);
                _logger.Info("Handled offline update request with result " + result);
                return result;
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                throw new GenericLicenseException(e);
            }
        }

        async Task<string> ILicenseProvider.GetOfflineDeactivationTokenAsync()
        {
            try
            {
                _logger.Info("Handling offline deactivation request.");
                var res = await _offlineLoader.GetOfflineDeactivationRequestAsync();
                // The local license is erased only after the deactivation request has been built,
                // because building it reads the stored license code. If building fails, the local
                // license stays in place.
                await _licenseHandler.EraseLocalLicenseAsync();
                _logger.Info("Deactivation request done, local license erased.");
                return res;
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                throw new GenericLicenseException(e);
            }
        }

        OperationStatusDescription ILicenseProvider.GetOperationStatusDescription(OperationStatus code)
        {
            // A plain lookup with no logging and no exception wrapping.
            return OperationStatusDescription.Get(code);
        }

        async Task<LicensePayload> ILicenseProvider.GetLicenseContentAsync()
        {
            try
            {
                _logger.Info("Retrieving license content.");
                // Only the payload part of the stored license is returned, even though the handler
                // supplies the full license object.
                var result = (await _licenseHandler.GetLicenseAsync()).Payload;
                _logger.Info($"Retrieved license content {result}.");
                return result;
            }
            catch (LicenseException e)
            {
                _logger.Error(e.Message, e);
                throw;
            }
            catch (Exception e)
            {
                _logger.Error("Unexpected exception:", e);
                throw new GenericLicenseException(e);
            }
        }
    }
}
