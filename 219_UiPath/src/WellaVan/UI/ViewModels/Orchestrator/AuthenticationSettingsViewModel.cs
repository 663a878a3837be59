/*
 * Holds the authentication page's input: host and default tenant passwords with their
 * confirmations, an optional Active Directory domain, and two reset flags. DataAnnotations and the
 * project's validation attributes check required fields, password rules and matching
 * confirmations. PerformCustomValidation adds one more check, a lookup of the domain name. Every
 * setter stores its value through SetProperty.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class AuthenticationSettingsViewModel : BindableBaseValidation
    {
        private string _hostPassword;
        private string _hostPasswordMatch;
        private string _defaultTenantPassword;
        private string _defaultTenantPasswordMatch;
        private bool _enableActiveDirectoryAuthentication;
        private string _activeDirectoryDomain;
        private bool _resetDefaultTenantPassword;
        private bool _resetAdminPassword;

        public AuthenticationSettingsViewModel(IInteractionService interactionService)
            : base(interactionService)
        {
        }

        [Display(Name = "HostPassword", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [CommonValidation(UiPath.Bootstrapper.UI.Enums.CommonValidationType.Password, true)]
        public string HostPassword
        {
            get { return _hostPassword; }
            set { SetProperty(ref _hostPassword, value); }
        }

        /// <summary>
        /// Compare fails whenever the confirmation differs from HostPassword, so typing "abc" and
        /// then "abd" gives PasswordMatchError. The confirmation itself has no Required attribute.
        /// </summary>
        [Compare("HostPassword", ErrorMessageResourceName = "PasswordMatchError", ErrorMessageResourceType = typeof(Resources))]
        public string HostPasswordMatch
        {
            get { return _hostPasswordMatch; }
            set { SetProperty(ref _hostPasswordMatch, value); }
        }

        [Display(Name = "DefaultTenantPassword", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [CommonValidation(UiPath.Bootstrapper.UI.Enums.CommonValidationType.Password, true)]
        public string DefaultTenantPassword
        {
            get { return _defaultTenantPassword; }
            set { SetProperty(ref _defaultTenantPassword, value); }
        }

        /// <summary>
        /// Same matching rule as HostPasswordMatch, checked against DefaultTenantPassword.
        /// </summary>
        [Compare("DefaultTenantPassword", ErrorMessageResourceName = "PasswordMatchError", ErrorMessageResourceType = typeof(Resources))]
        public string DefaultTenantPasswordMatch
        {
            get { return _defaultTenantPasswordMatch; }
            set { SetProperty(ref _defaultTenantPasswordMatch, value); }
        }

        public bool EnableActiveDirectoryAuthentication
        {
            get { return _enableActiveDirectoryAuthentication; }
            set { SetProperty(ref _enableActiveDirectoryAuthentication, value); }
        }

        /// <summary>
        /// The domain is mandatory only while EnableActiveDirectoryAuthentication is true. With
        /// that flag off, an empty value passes.
        /// </summary>
        [Display(Name = "ActiveDirectoryDomain", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(EnableActiveDirectoryAuthentication), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string ActiveDirectoryDomain
        {
            get { return _activeDirectoryDomain; }
            set { SetProperty(ref _activeDirectoryDomain, value); }
        }

        /// <summary>
        /// Neither reset flag has validation, and this class never reads either one.
        /// </summary>
        public bool ResetAdminPassword
        {
            get { return _resetAdminPassword; }
            set { SetProperty(ref _resetAdminPassword, value); }
        }

        public bool ResetDefaultTenantPassword
        {
            get { return _resetDefaultTenantPassword; }
            set { SetProperty(ref _resetDefaultTenantPassword, value); }
        }

        /// <summary>
        /// The domain lookup runs only when Active Directory is enabled, inside
        /// ExecuteLongOperation with its wait message. A failure is appended to ValidationErrors
        /// rather than thrown, so it is reported alongside the attribute errors.
        /// </summary>
        protected override void PerformCustomValidation()
        {
            if (EnableActiveDirectoryAuthentication)
            {
                ExecuteLongOperation(() =>
                {
                    // errorMessage starts as the default LocalizedString and ValidateDomainName
                    // fills it through ref. It is read only when that call returns false.
                    LocalizedString errorMessage = default(LocalizedString);
                    if (!HostValidator.ValidateDomainName(ActiveDirectoryDomain, ref errorMessage))
                    {
                        ValidationErrors.Add(errorMessage.LocalizedValue);
                    }
                }, Resources.WaitForActiveDirectoryValidation);
            }
        }
    }
}
