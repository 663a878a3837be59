/*
 * Dialog model for checking out a repository by URL into a local folder, with optional
 * credentials. RepositoryUrlValidator checks the typed RepositoryText and turns it into
 * RepositoryUri, and RepositoryUri drives CheckoutDirGenerator to propose CheckOutDir. The OK
 * command's can-execute check runs this whole chain and shows the first failure in its tooltip. An
 * optional repo browser can pick a URL, which is written back into RepositoryText. Any browser
 * call still running is cancelled when the dialog closes.
 */
using System;
using System.IO.Abstractions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.Services.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.Authentication;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.Validation;
using UiPath.Studio.Shared.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class UriCheckOutDialogViewModel : DialogViewModelBase, IUriCheckoutDialogResult
    {
        /// <summary>
        /// One token shared by every repo browser call; it is cancelled once, on close.
        /// </summary>
        private readonly CancellationTokenSource _dialogCancellation = new CancellationTokenSource();
        private readonly IDialogService _dialogService;
        private readonly IFileSystem _fileSystem;
        private string _repositoryText = string.Empty;
        private string _repositoryUri;
        private TaskCommand _showRepoBrowserCommand;
        private bool _useCredentials;
        public bool HasAuthentication { get; set; } = true;

        public BasicAuthenticationViewModel Authentication { get; } = new BasicAuthenticationViewModel();

        /// <summary>
        /// Returns its input unchanged by default; callers can rewrite the URL returned by the repo
        /// browser before it fills the text box.
        /// </summary>
        public Func<string, string> RepoBrowserResultFilter { get; set; } = result => result;

        public string RepositoryUrlLabel { get; set; } = Resources.RepositoryUrlLabel;

        /// <summary>
        /// Can be replaced to apply other URL rules; the default accepts anything UriBuilder can
        /// parse.
        /// </summary>
        public IPathValidator RepositoryUrlValidator { get; set; } = new UriPathValidator();

        public UriCheckOutDialogViewModel(IFileSystem fileSystem,
                                          IDialogService dialogService,
                                          ICommandFactory commandFactory,
                                          ICheckoutDirGenerator checkoutDirGenerator,
                                          ShowUriCheckoutOptions options = null) : base(commandFactory)
        {
            _fileSystem = fileSystem;
            _dialogService = dialogService;

            OkCommandCaption = Resources.OpenProjectButtonLabel;
            // Without options, the checkout directory is editable and starts from an empty path.
            IsCheckoutDirReadOnly = options?.IsCheckoutDirReadOnly ?? false;
            var path = options?.CheckoutDirectory ?? string.Empty;
            CheckoutDirGenerator = checkoutDirGenerator;
            CheckoutDirGenerator.SetInitialDirectory(path);
            if (IsCheckoutDirReadOnly)
            {
                CheckoutDirGenerator.Disable();
            }

            ShowCreateRemoteSubdirectory = options?.ShowCreateRemoteSubdirectory ?? false;
            // The subdirectory option starts checked whenever it is shown.
            CreateRemoteSubdirectory = ShowCreateRemoteSubdirectory;
            BrowseCheckoutDirCommand = _commandFactory.CreateCommand(BrowserCheckoutDirExecute);
            // Any credential edit re-evaluates whether OK is enabled.
            Authentication.PropertyChanged += (sender, e) => { InvalidateOkCommand(); };
        }


        public ILogin Login => Authentication.Login;
        public string CheckOutDir
        {
            get { return CheckoutDirGenerator.CheckOutDir; }
            set
            {
                // There is no equality check, so every assignment re-validates OK and notifies
                // listeners.
                CheckoutDirGenerator.CheckOutDir = value;
                InvalidateOkCommand();
                OnPropertyChanged();
            }
        }

        public bool CreateRemoteSubdirectory { get; set; }

        public string RepositoryUri
        {
            get { return _repositoryUri; }
            set
            {
                // Only a real change regenerates the proposed checkout folder and refreshes the
                // repo browser command, which is available only while this URI is set.
                if (_repositoryUri != value)
                {
                    _repositoryUri = value;
                    CheckoutDirGenerator.Update(_repositoryUri);
                    OnPropertyChanged(nameof(CheckOutDir));
                    ShowRepoBrowserCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public bool UseCredentials
        {
            get { return _useCredentials; }
            set
            {
                _useCredentials = value;
                OnPropertyChanged();
                InvalidateOkCommand();
            }
        }

        /// <summary>
        /// Open folder-browser dialog for choosing custom checkout folder path
        /// </summary>
        public ICommand BrowseCheckoutDirCommand { get; }

        public ICheckoutDirGenerator CheckoutDirGenerator { get; }
        public DialogViewModelBase DialogViewModel => this;

        public bool HasRepoBrowser => RepoBrowser?.IsAvailable() ?? false;
        public bool IsCheckoutDirReadOnly { get; set; }

        public IRepoBrowser RepoBrowser { get; set; }
        public string RepositoryText
        {
            get { return _repositoryText; }
            set
            {
                _repositoryText = value;
                OnPropertyChanged();
                InvalidateOkCommand();
            }
        }

        public string RepositoryUrlTooltip { get; set; }
        public bool ShowCreateRemoteSubdirectory { get; set; }

        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public TaskCommand ShowRepoBrowserCommand
            => _showRepoBrowserCommand ?? (_showRepoBrowserCommand = _commandFactory.CreateTaskCommand(ShowRepoBrowserCommand_Execute, ShowRepoBrowserCommand_CanExecute));

        internal async Task<bool?> ShowRepoBrowser(ShowRepoBrowserSettings settings = null)
        {
            // Validates the current text first so the browser opens on the latest URI. Returns
            // null when no browser is available or the text is invalid.
            UpdateRepositoryUri();

            if (ShowRepoBrowserCommand.CanExecute())
            {
                return await ShowRepoBrowserInternal(settings);
            }
            return null;
        }

        protected override bool OkCommand_CanExecute(object parameter)
        {
            // This check has side effects: it rewrites RepositoryUri and may change CheckOutDir.
            // Example: empty text sets RepositoryUri to null, puts the empty repository warning in
            // the tooltip and also disables the repo browser command.
            if (!UpdateRepositoryUri())
                return false;

            // CheckOutDir is announced only when Update returns true.
            if (CheckoutDirGenerator.Update(RepositoryUri))
            {
                OnPropertyChanged(nameof(CheckOutDir));
            }

            if (!IsCheckoutDirReadOnly)
            {
                // A read-only directory skips the folder checks.
                var checkoutDirValidationError = CheckoutDirValidation.GetCheckoutDirError(_fileSystem, CheckOutDir);
                if (!string.IsNullOrEmpty(checkoutDirValidationError))
                {
                    OkCommandTooltip = checkoutDirValidationError;
                    return false;
                }
            }
            

            if (UseCredentials)
            {
                // Credential errors block OK only when credentials are in use.
                var authError = Authentication.Error;
                if (!string.IsNullOrEmpty(authError))
                {
                    OkCommandTooltip = authError;
                    return false;
                }
            }

            // The checks run in order (URI, folder, credentials), and only then do the base rules
            // apply.
            return base.OkCommand_CanExecute(parameter);
        }

        protected override void OnClosingInternal(bool? dialogResult)
        {
            // Cancels any repo browser call still being awaited before the base closing logic
            // runs.
            _dialogCancellation.Cancel();
            base.OnClosingInternal(dialogResult);
        }

        protected bool ShowRepoBrowserCommand_CanExecute()
        {
            return HasRepoBrowser && !string.IsNullOrEmpty(RepositoryUri);
        }

        protected async Task ShowRepoBrowserCommand_Execute()
        {
            await ShowRepoBrowserInternal();
        }

        private async Task<bool?> ShowRepoBrowserInternal(ShowRepoBrowserSettings settings = null)
        {
            var result = await RepoBrowser.ShowRepoBrowser(RepositoryUri, _dialogCancellation.Token, settings);
            // A cancelled or null result leaves the text as it is. Accepting writes the filtered
            // URL into RepositoryText, which re-evaluates OK.
            if (result?.DialogResult == true)
            {
                RepositoryText = RepoBrowserResultFilter(result.Url);
            }
            return result?.DialogResult;
        }

        private void BrowserCheckoutDirExecute()
        {
            // The dialog opens at the current folder; any result other than true keeps that
            // folder.
            var successfull = _dialogService.ShowSelectFolderDialog(Resources.SelectCheckoutDirectory, CheckOutDir, out var path);
            if (successfull == true)
            {
                CheckOutDir = path;
            }
        }

        private bool UpdateRepositoryUri()
        {
            var validationResult = RepositoryUrlValidator.Validate(RepositoryText);
            if (!string.IsNullOrEmpty(validationResult.Error))
            {
                OkCommandTooltip = validationResult.Error;
                // Clearing the URI on error keeps the repo browser disabled until the text is
                // valid again.
                RepositoryUri = null;
                return false;
            }

            RepositoryUri = validationResult.FilteredPath;
            return true;
        }
    }
}
