/*
 * Holds IIS site settings for a form and validates them. Attribute rules check the fields, and the
 * custom validation hook checks the SSL certificate against the host name through
 * PlatformIisValidator inside ExecuteLongOperation. CertificateWasValidated caches a passed check,
 * so the hook returns early while it is true. Setting HostName or SSLCertificateIdentifier, or the
 * user stopping at a warning, clears the flag so the next validation checks again.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using System.Windows;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class IIsSettingsViewModel : BindableBaseValidation
    {
        public IIsSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
            // Starts false so that the first validation runs the certificate check.
            CertificateWasValidated = false;
        }

        private string _installationPath;
        [Display(Name = "InstallationPath", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [DirectoryPath(ErrorMessageResourceName = "InvalidPathError", ErrorMessageResourceType = typeof(Resources))]
        public string InstallationPath
        {
            get { return _installationPath; }
            set { SetProperty(ref _installationPath, value); }
        }

        private string _websiteName;
        public string WebsiteName
        {
            get { return _websiteName; }
            set { SetProperty(ref _websiteName, value); }
        }

        private string _hostName;
        [Display(Name = "HostName", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [HostName]
        public string HostName
        {
            get { return _hostName; }
            set
            {
                // Cleared before the value is stored, because a certificate that passed for the
                // old host name is not known to match the new one.
                CertificateWasValidated = false;
                SetProperty(ref _hostName, value);
            }
        }

        private string _websitePort;
        /// <summary>
        /// The port rule is pointed at VerifyPortAvailability by name, which ties its availability
        /// check to that flag.
        /// </summary>
        [Display(Name = "WebsitePort", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [WebsitePort(CheckAvailabilityPropertyName = nameof(VerifyPortAvailability))]
        public string WebsitePort
        {
            get { return _websitePort; }
            set { SetProperty(ref _websitePort, value); }
        }

        private bool _addFirewallRulesForPort;
        public bool AddFirewallRulesForPort
        {
            get { return _addFirewallRulesForPort; }
            set { SetProperty(ref _addFirewallRulesForPort, value); }
        }

        private bool _verifyPortAvailability;
        public bool VerifyPortAvailability
        {
            get { return _verifyPortAvailability; }
            set { SetProperty(ref _verifyPortAvailability, value); }
        }

        private bool _allowVerifyPortAvailability;
        public bool AllowVerifyPortAvailability
        {
            get { return _allowVerifyPortAvailability; }
            set { SetProperty(ref _allowVerifyPortAvailability, value); }
        }

        private string _sslCertificateIdentifier;

        public string SSLCertificateIdentifier
        {
            get => _sslCertificateIdentifier;
            set
            {
                CertificateWasValidated = false;
                // Null becomes an empty string, and each character matched by blacklistedChars is
                // removed before storing. The stored identifier is never null, and the certificate
                // check sees the cleaned text.
                var newValue = blacklistedChars.Replace(value ?? "", "");
                SetProperty(ref _sslCertificateIdentifier, newValue);
            }
        }

        protected override void PerformCustomValidation()
        {
            if (CertificateWasValidated)
                return;

            ExecuteLongOperation(() =>
            {
                // The validator's result sets the flag. On failure it stays false, so the check
                // repeats on each validation until it passes.
                CertificateWasValidated = PlatformIisValidator.ValidateCertificateSimple(SSLCertificateIdentifier,
                    HostName, UiPathBA.BootstrapperTempDirectory, out var backendError, out var warning);
                if (!CertificateWasValidated)
                {
                    ValidationErrors.Add(backendError.LocalizedValue);
                    return;
                }

                // Warnings are reported only for a certificate that passed, and only when the
                // warning carries text.
                if (!warning.IsEmpty)
                    ValidationWarnings.Add(warning.LocalizedValue);
            }, Resources.PleaseWaitForOperation);
        }

        /// <summary>
        /// Clearing the flag means the next validation runs a fresh check and produces the warning
        /// again, instead of skipping it.
        /// </summary>
        protected override void OnUserStoppedAtWarning()
        {
            CertificateWasValidated = false;
        }

        public bool CertificateWasValidated { get; set; }

        /// <summary>
        /// Shared by all instances and used only by the SSLCertificateIdentifier setter to strip
        /// the matched characters.
        /// </summary>
        private static readonly Regex blacklistedChars = new Regex(@"[\u200F\u200E]");
    }
}
