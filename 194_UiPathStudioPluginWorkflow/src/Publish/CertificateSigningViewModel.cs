/*
 * Backs a publish wizard page where the user picks a signing certificate file, its password and a
 * timestamp server URL. Values are pre-filled from publish history, copied into the shared publish
 * model as they change, and written back to history by Save. Validation runs through the
 * IDataErrorInfo indexer, which the UI queries per property. That indexer also updates the
 * IsCertificateValid, IsTimestamperValid and IsCertificatePasswordRequired flags that IsValid
 * combines. CanSave checks the certificate together with its password one last time, and Dispose
 * releases the password.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security;
using System.Windows.Input;
using UiPath.NuGet;
using UiPath.Project;
using UiPath.Studio.App.Desktop.LocalizationResources;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using ICommand = System.Windows.Input.ICommand;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal class CertificateSigningViewModel : BasePublishWizardPageViewModel, ICertificateSigningViewModel
    {
        /// <summary>
        /// File filter for the browse dialog, built once per process; the options key is a fresh
        /// Guid string, so it differs on each run.
        /// </summary>
        private static readonly PersistenceOptions[] CertificateOptions = new[]
        {
            new PersistenceOptions(Guid.NewGuid().ToString())
            {
                FileDescription = strings.CertificateFilter_Description,
                Filters = new[] { ".pfx", ".p12" }
            }
        };

        public CertificateSigningViewModel(IPublishContext publishContext,
                                           IPublishPropertiesHistoryService publishPropertiesHistoryService,
                                           ICommand clearHistoryCommand,
                                           ICommandFactory commandFactory,
                                           IDialogService dialogService,
                                           ILocalNugetConfiguration localNugetConfiguration,
                                           IMessageBoxService messageBoxService,
                                           IShortcutService shortcutService)
            : base(publishContext, clearHistoryCommand, commandFactory, shortcutService)
        {
            _publishPropertiesHistoryService = publishPropertiesHistoryService;
            _dialogService = dialogService;
            _messageBoxService = messageBoxService;

            // Prefilled from the last publish through the setters, which copy a changed value into
            // Model.CertificateInfo.
            CertificatePath = _publishPropertiesHistoryService.LastCertificatePath;
            Timestamper = _publishPropertiesHistoryService.LastTimestamper;

            BrowseCertificateCommand = _commandFactory.CreateCommand(ExecuteBrowseCertificate);

            _localNugetConfiguration = localNugetConfiguration;

            Title = SideBarTitle = strings.PublishWizard_CertificateSigningPage_Caption;
            SideBarDescription = Description = null;
        }

        public SecureString CertificatePassword
        {
            get
            {
                return _certificatePassword;
            }
            set
            {
                // A new password drops any error kept from the last CanSave and may change
                // IsValid, so both are refreshed here.
                if (SetIfChanged(value, ref _certificatePassword))
                {
                    Model.CertificateInfo.CertificatePassword = value;
                    _lastCertificateError = null;

                    OnPropertyChanged(nameof(CertificatePassword));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        [ExcludeFromCodeCoverage]
        public string Error => null;

        /// <summary>
        /// Besides returning the message, this indexer sets the validity flags, so IsValid only
        /// reflects the path and timestamper after the UI has asked about them.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(CertificatePath):
                        var isCertificatePathValid = Validator.GetCertificatePathValidationError(CertificatePath);
                        IsCertificateValid = string.IsNullOrEmpty(isCertificatePathValid);
                        // Reached with a valid path only; if the certificate then needs a
                        // password, that message is shown on the path field as well.
                        if (CheckPasswordRequired(out var validationResult))
                        {
                            return validationResult;
                        }

                        return isCertificatePathValid;
                    case nameof(CertificatePassword):
                        if (CheckPasswordRequired(out var passwordCheck))
                        {
                            return passwordCheck;
                        }
                        // Falls through to return null when no password is needed.
                        break;
                    case nameof(Timestamper):
                        var isTimestamperValid = Validator.GetTimestamperUrlValidationError(Timestamper);
                        IsTimestamperValid = string.IsNullOrEmpty(isTimestamperValid);
                        return isTimestamperValid;
                    default:
                        return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Reports whether the chosen certificate needs a password that has not been entered. The
        /// probe runs only for a valid, non-empty path with a null or empty password; in every
        /// other case the flag is cleared and false is returned. Setting
        /// IsCertificatePasswordRequired re-raises CertificatePath and CertificatePassword, so the
        /// UI queries the indexer again; the loop settles because the setter only notifies on a
        /// real change.
        /// </summary>
        private bool CheckPasswordRequired(out string validationResult)
        {
            validationResult = null;
            bool isPasswordRequired = false;
            if (IsCertificateValid &&
                !string.IsNullOrEmpty(CertificatePath) &&
                (CertificatePassword == null || CertificatePassword.Length == 0))
            {
                // Try to validate with empty password to see if the password is required. Show password field only if it is required
                validationResult = Validator.ValidateCertificate(CertificatePath, CertificatePassword, ref isPasswordRequired);
                // Both a message and the required flag are needed; a message without the flag is
                // not treated as a password prompt.
                if (!string.IsNullOrEmpty(validationResult) && isPasswordRequired)
                {
                    IsCertificatePasswordRequired = true;
                    return true;
                }
            }

            IsCertificatePasswordRequired = false;
            return false;
        } 
        
        public ICommand BrowseCertificateCommand { get; }

        public string CertificatePath
        {
            get
            {
                return _certificatePath;
            }
            set
            {
                if (SetIfChanged(value, ref _certificatePath))
                {
                    Model.CertificateInfo.CertificatePath = value;
                    _lastCertificateError = null;

                    // Only the enabled state is raised here; the path's validity is refreshed when
                    // the UI next queries the indexer.
                    OnPropertyChanged(nameof(IsCertificatePasswordEnabled));
                }
            }
        }

        public bool IsCertificatePasswordEnabled => !string.IsNullOrEmpty(CertificatePath);

        public bool IsCertificateValid
        {
            get
            {
                return _isCertificateValid;
            }
            set
            {
                if (SetIfChanged(value, ref _isCertificateValid))
                {
                    OnPropertyChanged(nameof(IsCertificateValid));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        } 
        
        public bool IsCertificatePasswordRequired
        {
            get
            {
                return _isCertificatePasswordRequired;
            }
            set
            {
                if (SetIfChanged(value, ref _isCertificatePasswordRequired))
                {
                    OnPropertyChanged(nameof(CertificatePassword));
                    OnPropertyChanged(nameof(CertificatePath));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        public bool IsTimestamperValid
        {
            get
            {
                return _isTimestamperValid;
            }
            set
            {
                if (SetIfChanged(value, ref _isTimestamperValid))
                {
                    OnPropertyChanged(nameof(IsTimestamperValid));
                    OnPropertyChanged(nameof(IsValid));
                }
            }
        }

        /// <summary>
        /// Example: a valid path and timestamper with a password still required gives false, which
        /// blocks the page.
        /// </summary>
        public override bool IsValid =>
            IsCertificateValid && IsTimestamperValid && !IsCertificatePasswordRequired;

        public string Timestamper
        {
            get
            {
                return _timestamper;
            }
            set
            {
                if (SetIfChanged(value, ref _timestamper))
                {
                    // A new timestamper does not raise IsValid here; IsTimestamperValid changes
                    // only when the indexer validates it.
                    Model.CertificateInfo.Timestamper = value;
                }
            }
        }

        public override bool CanSave()
        {
            // Trims the model's copy of the path in place; a null path stays null.
            Model.CertificateInfo.CertificatePath = Model.CertificateInfo.CertificatePath?.Trim();

            // Path and password are checked together; any non-blank error is shown in a message
            // box and stops the save, and raising CertificatePath makes the path field revalidate.
            var lastCertificateError = Validator.GetCertificateValidationError(CertificatePath, CertificatePassword);

            _lastCertificateError = lastCertificateError?.Trim();
            if (!string.IsNullOrEmpty(_lastCertificateError))
            {
                _messageBoxService.ShowError(_lastCertificateError);
                OnPropertyChanged(nameof(CertificatePath));
                return false;
            }

            // if certificate from PublishViewModel or LocalNugetConfiguration is empty
            // check if the certificate is required
            if (string.IsNullOrEmpty(Model.CertificateInfo.CertificatePath) &&
                string.IsNullOrEmpty(Model.CertificateInfo.CertificateSubjectName) &&
                string.IsNullOrEmpty(Model.CertificateInfo.CertificateFingerprint) &&
                _localNugetConfiguration.IsPackageSigningEnforced())
            {
                // With no path, subject name or fingerprint while the local NuGet configuration
                // enforces package signing, the user must confirm publishing unsigned; a false or
                // null answer cancels.
                var result = _messageBoxService.ShowQuestion(strings.PublishWindow_NoCertificate_Confirmation);

                if (result != true)
                {
                    return false;
                }
            }
            return true;
        }

        public override void Save()
        {
            // Remembered for the next publish, where the constructor reads them back.
            _publishPropertiesHistoryService.LastCertificatePath = CertificatePath;
            _publishPropertiesHistoryService.LastTimestamper = Timestamper;
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against double disposal; the password is released only on explicit disposal,
            // and the base is disposed once.
            if (!_disposedValue)
            {
                if (disposing)
                {
                    _certificatePassword?.Dispose();
                }

                _disposedValue = true;

                base.Dispose(disposing);
            }
        }

        private void ExecuteBrowseCertificate()
        {
            // Opens at the current path, or at the remembered one when the field is empty.
            var initialDir = string.IsNullOrEmpty(CertificatePath)
                                 ? _publishPropertiesHistoryService.LastCertificatePath
                                 : CertificatePath;

            if (_dialogService.ShowOpenDialog(
                null,
                CertificateOptions,
                out _,
                out var paths,
                initialDir,
                false) == true)
            {
                // Multi-select is off, so the first path is the chosen file; it goes through the
                // setter, which updates the model.
                CertificatePath = paths.FirstOrDefault();
            }
        }

        private bool _disposedValue;

        private readonly IPublishPropertiesHistoryService _publishPropertiesHistoryService;

        private readonly IDialogService _dialogService;

        private readonly ILocalNugetConfiguration _localNugetConfiguration;
        private readonly IMessageBoxService _messageBoxService;

        private SecureString _certificatePassword;

        private string _certificatePath;

        /// <summary>
        /// Both flags start true so the page counts as valid until the indexer reports a problem.
        /// </summary>
        private bool _isCertificateValid = true;

        private bool _isTimestamperValid = true;

        private string _lastCertificateError;

        private string _timestamper;

        private bool _isCertificatePasswordRequired;
    }
}
