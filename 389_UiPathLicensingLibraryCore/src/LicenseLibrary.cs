/*
 * Public entry point for license operations. Online activation, deactivation and allocation go
 * through an ILicenseClient, and offline activation and deactivation requests are produced as
 * Base64-encoded JSON. Returned activation data is checked by SecurityHelper against the key from
 * ISecurityKeyProvider before it becomes a LicenseInfo. Every operation logs its inputs with
 * license codes masked by Censor. Most operations turn exceptions that are not LicenseException
 * into GenericLicenseException. The supported bundle list is validated by the public constructor
 * and shared with both the client and the offline request builder. LicensingLibraryConfig carries
 * the bundle settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.Helpers;
using UiPath.Licensing.Library.Core.Models;
using UiPath.Licensing.Library.Core.Utilities;

namespace UiPath.Licensing.Library.Core
{
    public class LicenseLibrary : ILicenseLibrary
    {
        private readonly ILicenseClient _licenseClient;
        private readonly ILicenseLibraryLogger _licenseLibraryLogger;
        private readonly ISecurityKeyProvider _securityKeyProvider;
        /// <summary>
        /// Used only for offline activation requests. It must hold the same list the LicenseClient
        /// received, so online and offline payloads declare the same bundles.
        /// </summary>
        private readonly List<string> _supportedBundles;

        /// <summary>
        /// Builds the real LicenseClient with an HttpClientProvider. The bundle expression is
        /// evaluated twice, so the client and this object each get the configured list, or each
        /// gets its own empty list when bundles are ignored. The checks in the body run only after
        /// the chained constructor has finished.
        /// </summary>
        public LicenseLibrary(LicensingLibraryConfig licensingLibraryConfig, ISecurityKeyProvider securityKeyProvider,
            ILicenseLibraryLogger licenseLibraryLogger)
            : this(new LicenseClient(new HttpClientProvider(),
                    licensingLibraryConfig.IgnoreSupportedBundles
                        ? new List<string>()
                        : licensingLibraryConfig.SupportedBundles,
                    licenseLibraryLogger),
                securityKeyProvider,
                licensingLibraryConfig.IgnoreSupportedBundles
                    ? new List<string>()
                    : licensingLibraryConfig.SupportedBundles,
                licenseLibraryLogger)
        {
            // With IgnoreSupportedBundles false, a null or empty SupportedBundles throws here. For
            // example, a config left at its defaults is rejected.
            if (!licensingLibraryConfig.IgnoreSupportedBundles &&
                (licensingLibraryConfig?.SupportedBundles == null ||
                 licensingLibraryConfig.SupportedBundles.Count == 0))
            {
                throw new ArgumentException(
                    "LicensingLibraryConfig.SupportedBundles is either null or empty list. You may need declare a singleton for class LicensingLibraryConfig and set the SupportingBundles field before initializing the Library.",
                    nameof(licensingLibraryConfig));
            }

            // The opposite mismatch also throws. The only accepted configs are
            // IgnoreSupportedBundles false with a non-empty list, or IgnoreSupportedBundles true
            // with a null or empty list.
            if (licensingLibraryConfig.IgnoreSupportedBundles && licensingLibraryConfig.SupportedBundles != null &&
                licensingLibraryConfig.SupportedBundles.Count > 0)
            {
                throw new ArgumentException(
                    "IgnoreSupportedBundles is true but SupportedBundles are configured. Please set IgnoreSupportedBundles to false.",
                    nameof(licensingLibraryConfig));
            }
        }

        /// <summary>
        /// Skips all config validation and takes the client directly, so a caller can supply any
        /// ILicenseClient.
        /// </summary>
        internal LicenseLibrary(ILicenseClient licenseClient, ISecurityKeyProvider securityKeyProvider,
            List<string> supportedBundles, ILicenseLibraryLogger licenseLibraryLogger)
        {
            _licenseClient = licenseClient;
            _securityKeyProvider = securityKeyProvider;
            _supportedBundles = supportedBundles;
            _licenseLibraryLogger = licenseLibraryLogger;
        }

        /// <summary>
        /// Sends the activation, then decodes and verifies the returned data into a LicenseInfo.
        /// The verification uses the same licensingModelData that was sent.
        /// </summary>
        public async Task<LicenseInfo> ActivateAsync(string activateUrl, string code,
            IDictionary<string, string> licensingModelData, string email = null,
            IDictionary<string, string> metadata = null, ProxySettings proxySettings = null,
            string supportedSubscriptionCodesRegex = null, CancellationToken ct = default)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling activate online operation to {activateUrl} with license code {Censor.CensorLicenseCode(code)}, email {email}, licensingModelData {PrintableLicensingModelData(licensingModelData)}.");
                var activationData = await _licenseClient
                    .ActivateAsync(activateUrl, code, licensingModelData, email, metadata, proxySettings,
                        supportedSubscriptionCodesRegex, ct)
                    .ConfigureAwait(false);
                // Verification failures thrown as LicenseException reach the caller unchanged.
                // Other exceptions are wrapped by the catch below.
                var result = SecurityHelper.GetLicenseInfo(activationData, _securityKeyProvider, licensingModelData);
                _licenseLibraryLogger.Info("Handled activate online operation.");
                return result;
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// No logging or wrapping here, so whatever SecurityHelper throws reaches the caller as is.
        /// This pairs with GetActivationDataAsync to turn stored activation data into a LicenseInfo
        /// later.
        /// </summary>
        public LicenseInfo GetLicenseInfo(string activationData, IDictionary<string, string> licensingModelData)
        {
            return SecurityHelper.GetLicenseInfo(activationData, _securityKeyProvider, licensingModelData);
        }

        /// <summary>
        /// Same request as ActivateAsync, but it only validates the token and returns the raw
        /// activation data, which the caller can store and later pass to GetLicenseInfo.
        /// </summary>
        public async Task<string> GetActivationDataAsync(string activateUrl, string code,
            IDictionary<string, string> licensingModelData, string email = null,
            IDictionary<string, string> metadata = null, ProxySettings proxySettings = null,
            string supportedSubscriptionCodesRegex = null, CancellationToken ct = default)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling activate online operation to {activateUrl} with license code {Censor.CensorLicenseCode(code)}, email {email}, licensingModelData {PrintableLicensingModelData(licensingModelData)}.");
                var activationData = await _licenseClient
                    .ActivateAsync(activateUrl, code, licensingModelData, email, metadata, proxySettings,
                        supportedSubscriptionCodesRegex, ct)
                    .ConfigureAwait(false);
                SecurityHelper.ValidateToken(activationData, _securityKeyProvider, licensingModelData);
                return activationData;
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// Online release of an activation. The log line leaves out the email.
        /// </summary>
        public async Task DeactivateAsync(string activateUrl, string code,
            IDictionary<string, string> licensingModelData, string email = null,
            IDictionary<string, string> metadata = null,
            ProxySettings proxySettings = null, CancellationToken ct = default)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling release online to {activateUrl} with license code {Censor.CensorLicenseCode(code)}, licensingModelData {PrintableLicensingModelData(licensingModelData)}.");
                await _licenseClient
                    .DeactivateAsync(activateUrl, code, licensingModelData, email, metadata, proxySettings, ct)
                    .ConfigureAwait(false);
                _licenseLibraryLogger.Info("Handled release online.");
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// Builds the same ActivationRequest shape the online activation sends, including the
        /// bundle list. It returns it as JSON, then UTF-8 bytes, then Base64, so it can be carried
        /// to the server by hand.
        /// </summary>
        public string GetOfflineActivationRequest(string code, IDictionary<string, string> licensingModelData,
            string email = null, IDictionary<string, string> metadata = null,
            string supportedSubscriptionCodesRegex = null)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling offline activation request with license code {Censor.CensorLicenseCode(code)}, email {email} and  licensingModelData {PrintableLicensingModelData(licensingModelData)}.");
                var request = new ActivationRequest
                {
                    Email = email,
                    LicenseCode = code,
                    Metadata = metadata,
                    LicensingModelData = licensingModelData,
                    SupportedBundles = _supportedBundles,
                    SupportedSubscriptionCodesRegex = supportedSubscriptionCodesRegex
                };
                // Serialized with the JsonProperty names, so the decoded text uses keys such as
                // licenseCode and supportedBundles.
                var result = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
                _licenseLibraryLogger.Info("Handled offline activation request.");
                return result;
            }
            catch (Exception ex)
            {
                // Unlike the online methods, this catch has no filter, so even a LicenseException
                // is wrapped in GenericLicenseException.
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// Takes the activation data obtained offline and runs the same verification as online
        /// activation. The full response text is written to the info log.
        /// </summary>
        public LicenseInfo ProcessOfflineActivationResponse(string response,
            IDictionary<string, string> licensingModelData)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling offline activation response {response}, licensingModelData {PrintableLicensingModelData(licensingModelData)}.");
                var result = SecurityHelper.GetLicenseInfo(response, _securityKeyProvider, licensingModelData);
                _licenseLibraryLogger.Info("Handled offline activation response.");
                return result;
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// The deactivation request carries only the code, metadata and licensingModelData, with no
        /// email or bundles. It is encoded the same way as the offline activation request.
        /// </summary>
        public string GetOfflineDeactivationRequest(string code,
            IDictionary<string, string> licensingModelData,
            IDictionary<string, string> metadata = null)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling offline deactivation request with license code {Censor.CensorLicenseCode(code)}");
                var request = new DeactivationRequest
                {
                    LicenseCode = code, Metadata = metadata, LicensingModelData = licensingModelData
                };
                var result = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request)));
                _licenseLibraryLogger.Info("Handled offline deactivation request.");
                return result;
            }
            catch (Exception ex)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw new GenericLicenseException(ex);
            }
        }

        /// <summary>
        /// Splits type at '/', so "A/B" gives Product "A" and LicenseType "B", and any text after a
        /// second slash is dropped. A type with no slash throws IndexOutOfRangeException here,
        /// before the logged and wrapped path below.
        /// </summary>
        public async Task<string> AllocateAsync(string serviceUrl, string email, string type,
            ProxySettings proxySettings = null, CancellationToken ct = default)
        {
            var splitType = type.Split('/');
            var licenseAllocationRequest = new LicenseAllocationRequest
            {
                Product = splitType[0], LicenseType = splitType[1]
            };
            return await AllocateAsync(serviceUrl, email, licenseAllocationRequest, proxySettings, ct);
        }

        /// <summary>
        /// After logging, this catch rethrows the original exception instead of wrapping it as the
        /// other online methods do.
        /// </summary>
        public async Task<string> AllocateAsync(string allocateUrl, string email,
            LicenseAllocationRequest licenseAllocationRequest, ProxySettings proxySettings = null,
            CancellationToken ct = default)
        {
            try
            {
                _licenseLibraryLogger.Info(
                    $"Handling allocate online to {allocateUrl} with email {email} and type {licenseAllocationRequest.Product}/{licenseAllocationRequest.LicenseType}.");
                var licenseCode = await _licenseClient
                    .AllocateAsync(allocateUrl, email, licenseAllocationRequest, proxySettings, ct)
                    .ConfigureAwait(false);
                _licenseLibraryLogger.Info(
                    "Handled allocate online with license code " + Censor.CensorLicenseCode(licenseCode) + ".");
                return licenseCode;
            }
            catch (Exception ex) when (ex is not LicenseException)
            {
                _licenseLibraryLogger.Error("Unexpected exception:", ex);
                throw;
            }
        }

        /// <summary>
        /// Pairs are joined with no separator between them. For example, {a:1, b:2} gives "Key = a,
        /// Value = 1Key = b, Value = 2", and null gives "".
        /// </summary>
        private static string PrintableLicensingModelData(IDictionary<string, string> licensingModelData)
        {
            return licensingModelData != null
                ? licensingModelData.Aggregate("",
                    (current, kvp) => current + "Key = " + kvp.Key + ", Value = " + kvp.Value)
                : "";
        }
    }

    public class LicensingLibraryConfig
    {
        public List<string> SupportedBundles { get; set; }
        /// <summary>
        /// Defaults to false, so a config must list bundles unless this is set to true.
        /// </summary>
        public bool IgnoreSupportedBundles { get; set; } = false;
    }
}
