/*
 * Backs a clone dialog that collects a repository address, a local checkout folder and optional
 * credentials, using either an HTTPS or an SSH clone method. The active method supplies the
 * address validator, the login and the authentication error, and a property change in either
 * method re-queries the OK command. OkCommand_CanExecute runs the checks and, as it goes, stores
 * the filtered address in RepositoryUri and lets the checkout directory generator derive a folder
 * from it. The protocol follows the text typed into an empty address box, and otherwise changes
 * only through the toggle command.
 */
using System.ComponentModel;
using System.IO.Abstractions;
using System.Security;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;
using SharedResources = UiPath.Studio.SourceControl.Shared.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class CloneDialogViewModel :
        DialogViewModelBase,
        ICloneDialogResult,
        IHasLogin
    {
        private readonly IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private readonly HttpsCloneViewModel _httpsCloneViewModel;
        private readonly SshCloneViewModel _sshCloneViewModel;

        /// <summary>
        /// Either the HTTPS or the SSH view model, set only through UseHttps and UseSsh; the
        /// constructor calls UseHttps, so it is set from the start.
        /// </summary>
        private BaseCloneMethodViewModel _activeMethod;
        private string _protocolInformation;
        /// <summary>
        /// Starts empty, so the first assignment to RepositoryText selects a clone method.
        /// </summary>
        private string _repositoryText = string.Empty;
        private string _repositoryUri;
        private string _toggleCommandLabel;
        private bool _useCredentials;
        private string _useCredentialsLabel;

        public string RepositoryUrlLabel { get; set; } = SharedResources.RepositoryUrlLabel;

        public CloneDialogViewModel(IFileSystem fileSystem, ICheckoutDirGenerator checkoutDirGenerator, IDialogService dialogService, ICommandFactory commandFactory, SshCloneViewModel sshViewModel, HttpsCloneViewModel httpsViewModel)
            : base(commandFactory)
        {
            _fileSystem = fileSystem;
            _dialogService = dialogService;
            _sshCloneViewModel = sshViewModel;
            _httpsCloneViewModel = httpsViewModel;

            // A method re-raises changes from its authentication view model, so credential edits
            // re-check the OK button through this handler.
            _sshCloneViewModel.PropertyChanged += OnCloneMethodPropertyChanged;
            _httpsCloneViewModel.PropertyChanged += OnCloneMethodPropertyChanged;

            OkCommandCaption = SharedResources.OpenProjectButtonLabel;

            CheckoutDirGenerator = checkoutDirGenerator;
            BrowseCheckoutDirCommand = _commandFactory.CreateCommand(BrowserCheckoutDirExecute);
            ToggleProtocolCommand = _commandFactory.CreateCommand(ToggleProtocolCommandExecute);

            // HTTPS is the default until the address or the toggle says otherwise; this also sets
            // ActiveMethod, which Login and the address validator read.
            UseHttps();
        }

        #region Properties

        /// <summary>
        /// The folder lives in the generator rather than in this class; setting it re-checks the OK
        /// command, since the folder is validated there.
        /// </summary>
        public string CheckOutDir
        {
            get => CheckoutDirGenerator.CheckOutDir;
            set
            {
                CheckoutDirGenerator.CheckOutDir = value;
                InvalidateOkCommand();

                OnPropertyChanged(nameof(CheckOutDir));
            }
        }

        /// <summary>
        /// Null when credentials are off; otherwise the active method's login, which is the
        /// basic-auth login for HTTPS and the key model for SSH.
        /// </summary>
        public ILogin Login => UseCredentials ? ActiveMethod.GetLogin() : null;

        public string RepositoryUri
        {
            get => _repositoryUri;
            set
            {
                // Only a changed value re-derives the checkout folder. OkCommand_CanExecute writes
                // this property on every evaluation, with null when the address is invalid.
                if (_repositoryUri != value)
                {
                    _repositoryUri = value;

                    // Also change local path upon URI update
                    CheckoutDirGenerator.Update(_repositoryUri);
                    OnPropertyChanged(nameof(CheckOutDir));
                }
            }
        }

        public bool UseCredentials
        {
            get => _useCredentials;
            // No equality check, so every assignment notifies and re-checks the OK command.
            set
            {
                _useCredentials = value;
                OnPropertyChanged(nameof(UseCredentials));
                InvalidateOkCommand();
            }
        }

        public BaseCloneMethodViewModel ActiveMethod { get => _activeMethod; private set => SetIfChanged(value, ref _activeMethod); }
        public ICommand BrowseCheckoutDirCommand { get; }
        public ICheckoutDirGenerator CheckoutDirGenerator { get; }
        public DialogViewModelBase DialogViewModel => this;
        public string ProtocolInformation { get => _protocolInformation; set => SetIfChanged(value, ref _protocolInformation); }

        public string RepositoryText
        {
            get => _repositoryText;
            set
            {
                // The incoming value picks SSH or HTTPS only while the stored text is null or
                // empty, so editing an existing address keeps the current protocol.
                if (string.IsNullOrEmpty(_repositoryText))
                {
                    SelectCloneMethod(value);
                }
                _repositoryText = value;
                OnPropertyChanged(nameof(RepositoryText));
                InvalidateOkCommand();
            }
        }

        /// <summary>
        /// Follows the active method, so switching protocol switches which address syntax is
        /// accepted.
        /// </summary>
        private IPathValidator RepositoryUriValidator => _activeMethod?.UriValidator;
        public string RepositoryUrlTooltip { get; set; }
        public string ToggleCommandLabel { get => _toggleCommandLabel; set => SetIfChanged(value, ref _toggleCommandLabel); }
        public ICommand ToggleProtocolCommand { get; }
        public string UseCredentialsLabel { get => _useCredentialsLabel; set => SetIfChanged(value, ref _useCredentialsLabel); }

        #endregion Properties

        #region Methods

        public void SetPassword(SecureString password)
        {
            // Ignored while credentials are off; otherwise only the active method receives it, so
            // switching protocol afterwards leaves the other method without it.
            if (!UseCredentials)
            {
                return;
            }
            _activeMethod?.SetPassword(password);
        }

        /// <summary>
        /// The first failing check sets the OK tooltip and disables the button, in this order:
        /// address syntax, then the active method's authentication error (only with credentials
        /// on), then the checkout folder, then the base rules. A valid address is stored in
        /// filtered form before the later checks, so the folder check sees the folder derived from
        /// the current address.
        /// </summary>
        protected override bool OkCommand_CanExecute(object parameter)
        {
            var validationResult = RepositoryUriValidator?.Validate(RepositoryText);
            if (!string.IsNullOrEmpty(validationResult?.Error))
            {
                OkCommandTooltip = validationResult.Error;
                RepositoryUri = null;
                return false;
            }
            RepositoryUri = validationResult.FilteredPath;

            // The UI is told about the folder only when Update returns true.
            if (CheckoutDirGenerator.Update(RepositoryUri))
            {
                OnPropertyChanged(nameof(CheckOutDir));
            }

            if (UseCredentials)
            {
                var authorizationError = _activeMethod?.Error;
                if (!string.IsNullOrEmpty(authorizationError))
                {
                    OkCommandTooltip = authorizationError;
                    return false;
                }
            }

            var checkoutDirError = CheckoutDirValidation.GetCheckoutDirError(_fileSystem, CheckOutDir);
            if (!string.IsNullOrEmpty(checkoutDirError))
            {
                OkCommandTooltip = checkoutDirError;
                return false;
            }

            return base.OkCommand_CanExecute(parameter);
        }

        private void BrowserCheckoutDirExecute()
        {
            // The current folder is offered as the starting location; only a result of exactly
            // true replaces it, so false or null keep the folder.
            var result = _dialogService.ShowSelectFolderDialog(SharedResources.SelectCheckoutDirectory, CheckOutDir, out var dir);
            if (result == true)
            {
                CheckOutDir = dir;
            }
        }

        private void OnCloneMethodPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OkCommand.RaiseCanExecuteChanged();
        }

        private void SelectCloneMethod(string uri)
        {
            if (SshUriUtils.IsSshUri(uri))
            {
                UseSsh();
            }
            else
            {
                UseHttps();
            }
        }

        private void ToggleProtocolCommandExecute()
        {
            // Chooses by the current login type: a user/password login means HTTPS is active, so
            // switch to SSH; any other login, or none, selects HTTPS.
            if (_activeMethod?.GetLogin() is IUserPasswordLogin)
            {
                UseSsh();
            }
            else
            {
                UseHttps();
            }
            // The new method brings a different validator and error, so the OK state must be
            // recomputed.
            InvalidateOkCommand();
        }

        private void UseHttps()
        {
            ProtocolInformation = Resources.CloneUsingHttps;
            // The toggle label names the other protocol, and the credentials checkbox reads as a
            // key-file option under SSH.
            ToggleCommandLabel = Resources.UseSsh;
            UseCredentialsLabel = SharedResources.UseCredentials;

            ActiveMethod = _httpsCloneViewModel;
        }

        private void UseSsh()
        {
            ProtocolInformation = Resources.CloneUsingSsh;
            ToggleCommandLabel = Resources.UseHttps;
            UseCredentialsLabel = Resources.UseKeyFile;

            ActiveMethod = _sshCloneViewModel;
        }

        #endregion Methods
    }

    /// <summary>
    /// Contract for a clone method: its address validator, how it builds a login and takes a
    /// password, and an Error the dialog shows when credentials are on. By default Error is null
    /// and the indexer reports no per-field error.
    /// </summary>
    public abstract class BaseCloneMethodViewModel : NotifyPropertyChangedImpl, IDataErrorInfo
    {
        public abstract IPathValidator UriValidator { get; }

        public abstract ILogin GetLogin();

        public abstract void SetPassword(SecureString password);

        public virtual string Error { get; }

        public virtual string this[string columnName] => string.Empty;
    }
}
