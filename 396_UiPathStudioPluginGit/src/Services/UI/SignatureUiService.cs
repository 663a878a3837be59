/*
 * Manages the Git author signature, kept in the global user.name and user.email settings.
 * GetSignatureAsync builds a signature from the repository config. When none can be built, it
 * prompts the user to enter one and builds it again. The same edit dialog is offered as a command
 * and a dashboard button, both enabled whenever a session is open. All config reads and writes run
 * inside the session.
 */
using System;
using System.Threading.Tasks;
using LibGit2Sharp;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Git.Interfaces.Core;
using UiPath.Studio.Plugin.Git.Interfaces.UI;
using UiPath.Studio.Plugin.Git.LocalizationResources;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Git.Services.UI
{
    public class SignatureUiService : ISignatureUiService
    {
        /// <summary>
        /// Repository config key for User E-Mail 
        /// </summary>
        internal const string EmailKey = "user.email";

        /// <summary>
        /// Repository config key for User Name
        /// </summary>
        internal const string UserNameKey = "user.name";

        /// <summary>
        /// Resource key used to look up the dashboard button's icon brush.
        /// </summary>
        private const string IconKey = "GitIcon";

        private readonly IGitDialogService _dialogService;
        private readonly IRepositoryConfig _repositoryConfig;
        private readonly IResourceIconsService _resourceIconsService;
        private readonly IGitSourceControl _sourceControl;

        public SignatureUiService(IGitSourceControl sourceControl, IRepositoryConfig repositoryConfig,
            IGitDialogService dialogService, UiPath.Studio.App.Desktop.MVVM.Commands.ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService)
        {
            _sourceControl = sourceControl;
            _repositoryConfig = repositoryConfig;
            _dialogService = dialogService;
            _resourceIconsService = resourceIconsService;
            // The command runs the edit prompt and reports itself enabled only while a session
            // exists.
            ChangeSignatureCommand = commandFactory.CreateTaskCommand(async () => await ChangeSignature_Execute(),
                ChangeSignature_CanExecute);
        }

        public TaskCommand ChangeSignatureCommand { get; }

        public SourceControlDashboardButton GetChangeSignatureButtonDescription()
        {
            // The button appears in the create-project scope of the dashboard and is always
            // enabled.
            return new SourceControlDashboardButton
            {
                Scope = DashboardActionScope.CreateProject,
                Provider = _sourceControl,
                GetTooltip = () => Resources.ChangeSignature,
                ControlDescription = new DashboardButtonDescription
                {
                    Command = ChangeSignatureCommand,
                    IsEnabled = true,
                    Description = Resources.ChangeSignatureDescription,
                    Title = Resources.ChangeSignature,
                    Label = Resources.ChangeSignature,
                    IconBrush = _resourceIconsService.GetBrushFromKey(IconKey)
                }
            };
        }

        public async Task<Signature> GetSignatureAsync(IGitSession session, DateTimeOffset date)
        {
            // A null signature triggers the edit prompt. Cancelling the prompt throws
            // OperationCanceledException; saving it leads to a second build with the same date.
            var signature = await session.ExecuteAsync(repository => _repositoryConfig.BuildSignature(repository, date));
            if (signature == null)
            {
                if (!await ShowEditSignaturePrompt(session))
                    throw new OperationCanceledException();

                // The rebuilt signature is returned as is, with no further null check.
                signature = await session.ExecuteAsync(repository => _repositoryConfig.BuildSignature(repository, date));
            }

            return signature;
        }

        public async Task<bool> ShowEditSignaturePrompt()
        {
            var session = _sourceControl.GetCurrentSession();
            // With no session open, this throws InvalidOperationException instead of returning
            // false.
            return session == null
                ? throw new InvalidOperationException("ShowEditSignaturePrompt")
                : await ShowEditSignaturePrompt(session);
        }

        internal async Task ChangeSignature_Execute()
        {
            try
            {
                // Cancellations from the prompt are swallowed so the command ends quietly; other
                // exceptions propagate.
                await ShowEditSignaturePrompt();
            }
            catch (OperationCanceledException)
            {
            }
        }

        protected bool ChangeSignature_CanExecute()
        {
            // Any failure while asking for the session is traced and treated as disabled.
            try
            {
                return _sourceControl.GetCurrentSession() != null;
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return false;
        }

        private async Task<bool> ShowEditSignaturePrompt(IGitSession session)
        {
            // These values are captured by the lambda and read from the global config level, not
            // the repository's own, so the dialog shows the user-wide identity.
            string currentUserName = null, currentEmail = null;
            await session.ExecuteAsync(repository =>
            {
                currentUserName = _repositoryConfig.GetConfigValue<string>(repository, UserNameKey, ConfigurationLevel.Global);
                currentEmail = _repositoryConfig.GetConfigValue<string>(repository, EmailKey, ConfigurationLevel.Global);
                return true;
            });
            var userData = _dialogService.ShowSignatureDialog(currentUserName, currentEmail);
            // A null dialog result, or anything other than a confirmed dialog, returns false and
            // writes nothing.
            if (userData?.DialogResult != true) return false;
            return await session.ExecuteAsync(repository =>
            {
                // Both values are written at global level, so the change applies beyond this
                // repository.
                _repositoryConfig.SetConfigValue(repository, UserNameKey, userData.UserName, ConfigurationLevel.Global);
                _repositoryConfig.SetConfigValue(repository, EmailKey, userData.Email, ConfigurationLevel.Global);
                return true;
            });
        }
    }
}
