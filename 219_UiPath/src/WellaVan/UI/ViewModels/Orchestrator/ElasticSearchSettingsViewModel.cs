/*
 * Holds the Elasticsearch logging target: a URL with optional credentials. The URL is optional
 * unless authentication is requested, and LoggingEnabled is derived from whether any URL has been
 * entered.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class ElasticSearchSettingsViewModel : BindableBaseValidation
    {
        private string _url;
        private bool _requiresAuthentication;
        private string _username;
        private string _password;

        public ElasticSearchSettingsViewModel(IInteractionService interactionService)
            : base(interactionService)
        {
        }

        /// <summary>
        /// Two rules combine here. The URL becomes mandatory only when RequiresAuthentication is
        /// true, and the Uri check accepts empty strings, so an empty URL without authentication
        /// passes both.
        /// </summary>
        [Display(Name = "Url", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(RequiresAuthentication), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [UiPath.Bootstrapper.UI.Validations.Uri(ErrorMessageResourceName = "InvalidUrlError", AllowEmptyStrings = true, ErrorMessageResourceType = typeof(Resources))]
        public string Url
        {
            get { return _url; }
            set
            {
                // LoggingEnabled has no setter of its own, so its change notice is raised here
                // after the URL is stored. This keeps any binding to LoggingEnabled in step with
                // Url.
                SetProperty(ref _url, value);
                RaisePropertyChanged(nameof(LoggingEnabled));
            }
        }

        public bool RequiresAuthentication
        {
            get { return _requiresAuthentication; }
            set { SetProperty(ref _requiresAuthentication, value); }
        }

        [Display(Name = "Username", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(RequiresAuthentication), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Username
        {
            get { return _username; }
            set { SetProperty(ref _username, value); }
        }

        /// <summary>
        /// Username and Password are both required only while RequiresAuthentication is true.
        /// </summary>
        [Display(Name = "Password", ResourceType = typeof(Resources))]
        [RequiredConditional(nameof(RequiresAuthentication), true, ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); }
        }

        /// <summary>
        /// Whitespace counts as empty, so "   " gives false and any non-blank text gives true. The
        /// Uri rule decides separately whether that text is valid.
        /// </summary>
        public bool LoggingEnabled => !string.IsNullOrWhiteSpace(Url);
    }
}
