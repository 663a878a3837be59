/*
 * Holds the application pool identity choices for a settings form and validates them. Username and
 * Password are required by attribute rules only while Authentication is CustomAccount, and
 * RequireApplicationPoolCredentials exposes that same condition for binding. Once both fields are
 * filled in for a custom account, the custom validation hook runs a credential check through
 * IisValidator inside ExecuteLongOperation and adds any localized failure to ValidationErrors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Permissions;
using System.Windows;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common;
using UiPath.Common.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class ApplicationPoolSettingsViewModel : BindableBaseValidation
    {
        public ApplicationPoolSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        private ApplicationPoolAuthentication _authentication;
        public ApplicationPoolAuthentication Authentication
        {
            get { return _authentication; }
            set
            {
                SetProperty(ref _authentication, value);
                // RequireApplicationPoolCredentials is computed from Authentication and has no
                // setter, so its change must be raised here by hand or bound views keep showing
                // the old value.
                RaisePropertyChanged(nameof(RequireApplicationPoolCredentials));
            }
        }

        private string _username;
        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Authentication), ApplicationPoolAuthentication.CustomAccount,
            ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        private string _password;
        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(Authentication), ApplicationPoolAuthentication.CustomAccount,
            ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        protected override void PerformCustomValidation()
        {
            // Blank or missing credentials are left to the RequiredConditional rules, and the
            // slower check runs only for CustomAccount with both fields holding non-whitespace
            // text; for example, Username "svc" with an empty Password skips it.
            if (Authentication == ApplicationPoolAuthentication.CustomAccount
                && !string.IsNullOrWhiteSpace(Username)
                && !string.IsNullOrWhiteSpace(Password))
            {
                ExecuteLongOperation(ValidateAppPoolUserCredentials, Resources.WaitForApplicationPoolCredentials);
            }
        }

        public bool RequireApplicationPoolCredentials { get { return Authentication == ApplicationPoolAuthentication.CustomAccount; } }

        /// <summary>
        /// Builds a fresh EnumMember for each ApplicationPoolAuthentication value on every read, in
        /// the order Enum.GetValues returns them.
        /// </summary>
        public IEnumerable<EnumMember> AllApplicationPoolAuthentications
        {
            get
            {
                return Enum.GetValues(typeof(ApplicationPoolAuthentication)).Cast<ApplicationPoolAuthentication>()
                    .Select(e => new EnumMember(e));
            }
        }

        /// <summary>
        /// Runs through ExecuteLongOperation. When the check fails, the validator's localized
        /// message becomes a validation error. When it passes, nothing is added.
        /// </summary>
        private void ValidateAppPoolUserCredentials()
        {
            if (!IisValidator.ValidateAppPoolUserCredentials(Username, Password, out var localizedString))
            {
                ValidationErrors.Add(localizedString.LocalizedValue);
            }
        }
    }
}
