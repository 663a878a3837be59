/*
 * Collects the identity server setup: its database name, public URL, signing certificate and
 * application pool identity. It also holds Orchestrator values that are set from outside: the
 * connection string, database name, certificate and website name. Attribute validation covers the
 * fields, and PerformCustomValidation runs slower checks inside ExecuteLongOperation in this
 * order: database state, app pool credentials, then the certificate chain. CertificateWasValidated
 * caches a passed certificate check and is cleared when the URL or certificate identifier changes,
 * or when the user stops at a warning. When IsPageVisible is false, IsValid reports success
 * without validating.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.SqlClient;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class IdentityServerSettingsViewModel : BindableBaseValidation
    {
        private const int DatabaseNameMaxLength = 123;
        private string _orchestratorPublicUrl;
        private ApplicationPoolAuthentication _authentication;
        private bool _areSettingsVisibleAtUpgrade;
        private string _username;
        private string _password;
        private string _databaseName = "IdentityServer";
        private string _signingCertificateIdentifier;

        /// <summary>
        /// Defaults: the database state is checked, the page counts as visible, and no certificate
        /// check has passed yet.
        /// </summary>
        public IdentityServerSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
            CertificateWasValidated = false;
            ValidateDatabaseState = true;
            IsPageVisible = true;
        }

        [Display(Name = "DatabaseName", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StringLength(DatabaseNameMaxLength)]
        [UiPath.Bootstrapper.UI.Validations.CommonValidation(CommonValidationType.DatabaseName, false)]
        public string DatabaseName
        {
            get { return _databaseName; }
            set { SetProperty(ref _databaseName, value); }
        }

        /// <summary>
        /// Orchestrator public endpoint url
        /// </summary>
        [Display(Name = "OrchestratorPublicUrl", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [UiPath.Bootstrapper.UI.Validations.Uri(ErrorMessageResourceName = "InvalidUrlError", AllowEmptyStrings = false, ErrorMessageResourceType = typeof(Resources))]
        public string OrchestratorPublicUrl
        {
            get { return _orchestratorPublicUrl; }
            set
            {
                // The cache is cleared before the new URL is stored, because the certificate
                // checks compare the certificate against this URL. A pass cached for the old URL
                // would otherwise skip them.
                CertificateWasValidated = false;
                SetProperty(ref _orchestratorPublicUrl, value);
            }
        }

        public bool AreSettingsVisibleAtUpgrade
        {
            get { return _areSettingsVisibleAtUpgrade; }
            set
            {
                SetProperty(ref _areSettingsVisibleAtUpgrade, value);
                // RequireApplicationPoolCredentials depends on this value and on Authentication,
                // so both setters announce it.
                RaisePropertyChanged(nameof(RequireApplicationPoolCredentials));
            }
        }

        public string OrchestratorDatabaseConnectionString { get; set; }

        public string OrchestratorDatabaseName { get; set; }

        public string OrchestratorCertificateIdentifier { get; internal set; }

        public string OrchestratorWebsiteName { get; set; }

        public bool IsPageVisible { get; set; }

        public bool ValidateDatabaseState { get; set; }

        public bool ValidateCertificate { get; set; }

        /// <summary>
        /// Built from the Orchestrator connection string with only the catalog replaced by
        /// DatabaseName, so the server and credentials are reused. With the default name, an
        /// Orchestrator catalog becomes "IdentityServer". The string is rebuilt on every read.
        /// </summary>
        public string DatabaseConnectionString
        {
            get
            {
                SqlConnectionStringBuilder sb = new SqlConnectionStringBuilder(OrchestratorDatabaseConnectionString);
                sb.InitialCatalog = this.DatabaseName;
                return sb.ConnectionString;
            }
        }

        public ApplicationPoolAuthentication Authentication
        {
            get { return _authentication; }
            set
            {
                SetProperty(ref _authentication, value);
                RaisePropertyChanged(nameof(RequireApplicationPoolCredentials));
            }
        }

        /// <summary>
        /// Required whenever Authentication is CustomAccount, regardless of
        /// AreSettingsVisibleAtUpgrade. The live credential check in PerformCustomValidation also
        /// requires AreSettingsVisibleAtUpgrade.
        /// </summary>
        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [UiPath.Bootstrapper.UI.Validations.RequiredConditional(nameof(Authentication), ApplicationPoolAuthentication.CustomAccount, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [UiPath.Bootstrapper.UI.Validations.RequiredConditional(nameof(Authentication), ApplicationPoolAuthentication.CustomAccount, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// Matches either of the two marks, one character at a time.
        /// </summary>
        private static readonly Regex blacklistedChars = new Regex("[\u200F\u200E]"); // RIGHT-TO-LEFT MARK - LEFT-TO-RIGHT MARK
        public string SigningCertificateIdentifier
        {
            get => _signingCertificateIdentifier;
            set
            {
                CertificateWasValidated = false;
                // Null becomes an empty string and every mark is removed, so a thumbprint wrapped
                // in marks is stored bare. The cached certificate result is cleared before the
                // value is stored.
                string ret = blacklistedChars.Replace(value ?? "", "");
                SetProperty(ref _signingCertificateIdentifier, ret);
            }
        }

        public override bool IsValid(bool forInstall = true, bool showErrorMessageBox = true, bool showWarningsMessageBox = true)
        {
            // A hidden page always passes. Only a visible page runs base validation with the given
            // flags.
            return !IsPageVisible || base.IsValid(forInstall, showErrorMessageBox, showWarningsMessageBox);
        }

        protected override void PerformCustomUpgradeValidation()
        {
            // must call this - since one of the add-ons has the settings not being visible and the others don't 
            // and add-ons are just added to the list of products
            // thus this will hide the validation when one of the add-ons is not visible at upgrade
            PerformCustomValidation();
        }

        protected override void PerformCustomValidation()
        {
            // Returns early when errors are already recorded, so the slow database and certificate
            // checks wait until the simpler errors are resolved.
            if (ValidationErrors.Count != 0)
            {
                return;
            }

            if (ValidateDatabaseState)
            {
                ExecuteLongOperation(() =>
                {
                    LocalizedString errorMessage = default(LocalizedString);
                    // SqlValidator reports the state of DatabaseConnectionString, which is the
                    // identity database on the Orchestrator server. It fills errorMessage for the
                    // states tested below.
                    DatabaseState state = new SqlValidator().GetDatabaseState(DatabaseConnectionString, out errorMessage, null);

                    if (state == DatabaseState.Error)
                    {
                        ValidationErrors.Add(errorMessage.LocalizedValue);
                        return;
                    }
                    // A non-empty database is accepted only when its name equals the Orchestrator
                    // database name, using an ordinal, case-sensitive comparison. Any other
                    // non-empty database reports the validator's message. These returns leave only
                    // this lambda, so the second operation below still runs.
                    if (state == DatabaseState.NotEmpty)
                    {
                        if (OrchestratorDatabaseName != DatabaseName)
                        {
                            ValidationErrors.Add(errorMessage.LocalizedValue);
                            return;
                        }
                    }
                }, Resources.WaitForDatabaseValidation);
            }

            ExecuteLongOperation(() =>
            {
                // Credentials are checked only for a custom account with both fields filled and
                // settings visible at upgrade. Blank fields are left to the attribute errors.
                if (Authentication == ApplicationPoolAuthentication.CustomAccount && !string.IsNullOrWhiteSpace(Username) && !string.IsNullOrWhiteSpace(Password) && AreSettingsVisibleAtUpgrade)
                {
                    LocalizedString appPoolError = default(LocalizedString);
                    if (!IisValidator.ValidateAppPoolUserCredentials(Username, Password, out appPoolError))
                    {
                        ValidationErrors.Add(appPoolError.LocalizedValue);
                    }
                }

                // The credential check above runs before this cache test, so credentials are
                // rechecked even after the certificate has already passed.
                if (CertificateWasValidated)
                {
                    return;
                }

                LocalizedString validateCertifProblem;
                LocalizedString validateCertifWarnings;

                // With a website name, the certificate is checked on its own and then its private
                // key against that website and the public URL. Without one, it is checked on its
                // own, the public URL is checked against the Orchestrator certificate, and signing
                // by thumbprint is tried. && stops at the first failing step, so
                // validateCertifProblem holds that step's message.
                if (!String.IsNullOrWhiteSpace(OrchestratorWebsiteName))
                {
                    CertificateWasValidated = PlatformIisValidator.ValidateCertificateComplex(this.SigningCertificateIdentifier, out validateCertifProblem, out validateCertifWarnings)
                        && PlatformIisValidator.ValidateSSLPrivateKeyByWebsite(this.SigningCertificateIdentifier, OrchestratorWebsiteName, OrchestratorPublicUrl, UiPathBA.BootstrapperTempDirectory, out validateCertifProblem, out validateCertifWarnings);
                }
                else
                {
                    CertificateWasValidated = PlatformIisValidator.ValidateCertificateComplex(this.SigningCertificateIdentifier, out validateCertifProblem, out validateCertifWarnings)
                                       && IisValidator.ValidatePublicUrlAgainstCertificate(OrchestratorCertificateIdentifier, OrchestratorPublicUrl, out validateCertifProblem, out validateCertifWarnings)
                                       && PlatformIisValidator.ValidateSigningByThumbprint(this.SigningCertificateIdentifier, UiPathBA.BootstrapperTempDirectory, out validateCertifProblem);
                }

                // On failure only the problem is reported and the warnings are dropped. On success
                // any warnings go to ValidationWarnings, and CertificateWasValidated stays true
                // until something resets it.
                if (!CertificateWasValidated)
                {
                    ValidationErrors.Add(validateCertifProblem.LocalizedValue);
                    return;
                }
                if (!validateCertifWarnings.IsEmpty)
                {
                    ValidationWarnings.Add(validateCertifWarnings.LocalizedValue);
                }
            }, Resources.PleaseWaitForOperation);
        }

        /// <summary>
        /// True only when the settings are visible at upgrade and a custom account is chosen.
        /// </summary>
        public bool RequireApplicationPoolCredentials => AreSettingsVisibleAtUpgrade && Authentication == ApplicationPoolAuthentication.CustomAccount;

        /// <summary>
        /// Wraps every ApplicationPoolAuthentication value in an EnumMember, in Enum.GetValues
        /// order (by underlying value), so a list can show all the options.
        /// </summary>
        public IEnumerable<EnumMember> AllApplicationPoolAuthentications => Enum.GetValues(typeof(ApplicationPoolAuthentication)).Cast<ApplicationPoolAuthentication>()
            .Select(e => new EnumMember(e));

        /// <summary>
        /// Clearing the flag makes the next validation run the certificate check again instead of
        /// skipping it through the cache.
        /// </summary>
        protected override void OnUserStoppedAtWarning()
        {
            CertificateWasValidated = false;
        }

        public bool CertificateWasValidated { get; set; }
    }
}
