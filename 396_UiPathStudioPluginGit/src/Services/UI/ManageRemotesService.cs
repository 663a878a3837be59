/*
 * Lets the user edit the current repository's git remotes in a dialog and writes the edits back
 * through LibGit2Sharp. A command, built once and also wrapped in a toolbar control description,
 * can run only while a current session exists. Running it reads the remote list and the head's
 * tracked remote inside the session and seeds a RemotesManagerViewModel with them. It then shows
 * the dialog and, on confirmation, applies renames, removals, additions, URL edits and a
 * default-remote change, in that order. Every repository access goes through session.ExecuteAsync.
 */
namespace UiPath.Studio.Plugin.Git.Services.UI
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    using UiPath.Shared;
    using UiPath.Shared.Extensions;
    using UiPath.Studio.App.Desktop.MVVM.Commands;
    using UiPath.Studio.Contracts.Desktop;
    using UiPath.Studio.Plugin.Git.Branches.Models;
    using UiPath.Studio.Plugin.Git.Interfaces.Core;
    using UiPath.Studio.Plugin.Git.Interfaces.UI;
    using UiPath.Studio.Plugin.Git.ViewModels;
    using UiPath.Studio.SourceControl.Shared.Interfaces;
    using LocalizationResources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

    public class ManageRemotesService : IManageRemotesService
    {
        private const string ManageRemotesIcon = "ManageRemotesIcon";

        private readonly ICommandFactory _commandFactory;

        private readonly IControlDescriptionFactory _controlDescriptionFactory;

        private readonly IGitDialogService _dialogService;

        private readonly Func<RemotesManagerViewModel> _managerFactory;

        private readonly IGitSourceControl _sourceControl;

        private TaskCommand _manageRepositoriesCommand;

        public ManageRemotesService(
            Func<RemotesManagerViewModel> managerFactory,
            IGitSourceControl sourceControl,
            IControlDescriptionFactory controlDescriptionFactory,
            ICommandFactory commandFactory,
            IGitDialogService dialogService)
        {
            _managerFactory = managerFactory;
            _sourceControl = sourceControl;
            _controlDescriptionFactory = controlDescriptionFactory;
            _commandFactory = commandFactory;
            _dialogService = dialogService;
        }

        public TaskCommand ManageRepositoriesCommand
        {
            get
            {
                // The command is created on first access and cached, so every control shares one
                // instance; its can-execute check is false whenever no current session exists.
                return _manageRepositoriesCommand ?? (_manageRepositoriesCommand = _commandFactory.CreateTaskCommand(
                           async () => { await ManageRemotesCommandExecute(); },
                           () => ManageBranchesCommandCanExecute()));
            }
        }

        public ActionControlDescription CreateManageRepositoriesControl()
        {
            return _controlDescriptionFactory.CreateCommandDescription(LocalizationResources.ManageRemotes, ManageRepositoriesCommand, null, ManageRemotesIcon);
        }

        internal async Task ManageRemotesCommandExecute()
        {
            var session = _sourceControl.GetCurrentSession();
            if (session == null)
            {
                return;
            }

            await ManageRemoteAsync(session);
        }

        /// <summary>
        /// Any exception while probing the session is traced and reported as "cannot execute", so a
        /// failure here disables the command instead of propagating.
        /// </summary>
        protected bool ManageBranchesCommandCanExecute()
        {
            try
            {
                return _sourceControl.GetCurrentSession() != null;
            }
            catch (Exception e)
            {
                e.Trace("ManageBranchesCommandCanExecute");
            }

            return false;
        }

        /// <summary>
        /// Returns the name of the remote selected when the dialog is confirmed; returns null when
        /// the dialog is cancelled or yields no true result, and nothing is written in that case.
        /// </summary>
        public async Task<string> ManageRemoteAsync(IGitSession session)
        {
            var remotes = await session.ExecuteAsync(GetRemoteList);
            var vm = _managerFactory();
            var trackedRemoteName = await session.ExecuteAsync(GetTrackedRemote);
            // trackedRemote is null when the head tracks no remote or no remote has that name, and
            // Init receives that null.
            var trackedRemote = remotes.FirstOrDefault(r => r.Name == trackedRemoteName);
            vm.Init(remotes, trackedRemote);

            if (!string.IsNullOrEmpty(trackedRemoteName))
            {
                // Preselects the tracked remote; if no item carries that name, the selection set
                // by Init is kept.
                vm.ItemsManager.SelectedItem = vm.ItemsManager.Items.FirstOrDefault(remote => remote.Name == trackedRemoteName)
                                               ?? vm.ItemsManager.SelectedItem;
            }

            var dialogResult = _dialogService.ShowRemotesManagerDialog(vm);
            if (dialogResult?.DialogResult != true)
            {
                return null;
            }

            await session.ExecuteAsync(r => PersistRemotes(r, vm));
            return vm.ItemsManager.SelectedItem?.Name;
        }

        private IReadOnlyCollection<RemoteModel> GetRemoteList(LibGit2Sharp.IRepository repository)
        {
            return repository.Network.Remotes.Select(RemoteModel.Create).ToList();
        }

        /// <summary>
        /// Yields null when there is no head or the head tracks no remote, which makes
        /// ManageRemoteAsync skip preselection.
        /// </summary>
        private string GetTrackedRemote(LibGit2Sharp.IRepository repository)
        {
            return repository.Head?.RemoteName;
        }

        private bool PersistRemotes(LibGit2Sharp.IRepository repository, RemotesManagerViewModel vm)
        {
            var existingRemotes = repository.Network.Remotes.ToList();
            // ToDictionary throws on duplicate names, so two items sharing a name stop persisting
            // before any change is written.
            var viewModelDictionary = vm.ItemsManager.Items.ToDictionary(rvm => rvm.Name);
            var modelDictionary = existingRemotes.ToDictionary(r => r.Name);

            // Renames run first and re-key modelDictionary. For example, renaming origin to
            // upstream drops key "origin" and adds "upstream", so the removal step below does not
            // delete the renamed remote.
            foreach (var remote in vm.ItemsManager.Items.Where(t => !string.IsNullOrEmpty(t.OriginalName)))
            {
                if (remote.Name != remote.OriginalName)
                {
                    var newRemote = repository.Network.Remotes.Rename(remote.OriginalName, remote.Name);
                    modelDictionary.Remove(remote.OriginalName);
                    modelDictionary[newRemote.Name] = newRemote;
                }
            }

            // ToList snapshots the candidates because modelDictionary is changed inside the loop.
            foreach (var remote in modelDictionary.Values.Where(r => !viewModelDictionary.ContainsKey(r.Name)).ToList())
            {
                repository.Network.Remotes.Remove(remote.Name);
                modelDictionary.Remove(remote.Name);
                remote.Dispose();
            }

            // Names still absent after renames and removals are new remotes, added with their URL.
            foreach (var rvm in viewModelDictionary.Values.Where(rvm => !modelDictionary.ContainsKey(rvm.Name)))
            {
                repository.Network.Remotes.Add(rvm.Name, rvm.Url);
            }

            // Only items carrying an OriginalUrl are compared, and Update runs just when the URL
            // was edited.
            foreach (var remote in viewModelDictionary.Values.Where(t => !string.IsNullOrEmpty(t.OriginalUrl)))
            {
                if (remote.OriginalUrl != remote.Url)
                {
                    repository.Network.Remotes.Update(remote.Name, rvm => rvm.Url = remote.Url);
                }
            }

            if (vm.DefaultRemote != null)
            {
                // The default-remote change is detected by URL, not by name; when it differs,
                // every local branch is pointed at the new remote's name.
                if (vm.DefaultRemote?.Url != vm.OriginalDefaultRemote?.Url)
                {
                    var remoteName = vm.DefaultRemote.Name;
                    Trace.TraceInformation("Changing default git remote to " + remoteName);
                    repository.Branches.Where(b => !b.IsRemote).ForEach(b => repository.Branches.Update(b, u => u.Remote = remoteName));
                }
            }

            // Always returns true; the return value reports no partial outcome.
            return true;
        }
    }
}
