/*
 * Backs a dialog for editing a repository's Git remotes: a list of name and URL pairs, one of
 * which may be marked default. RemotesManagerViewModel fills the shared items manager from
 * RemoteModel data with Init, tracks the default remote and allows Save only when every remote is
 * valid and no name repeats. Each RemoteViewModel checks its name with LibGit2Sharp's
 * reference-name rules and its URL against an HTTP-style and an SSH validator, accepting it if
 * either passes. On Save, changed URLs are rewritten to the validator's filtered form before the
 * base OK handling runs.
 */
using LibGit2Sharp;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared.Extensions;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.BaseClasses;
using UiPath.Studio.Plugin.Git.Branches.Models;
using UiPath.Studio.Plugin.Git.Services.Core;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.SourceControl.Shared.ViewModels.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.Validation;
using Resources = UiPath.Studio.Plugin.Git.LocalizationResources.Resources;

namespace UiPath.Studio.Plugin.Git.ViewModels
{
    public class RemotesItemsManager : ItemsManager<RemoteViewModel>
    {
        public RemotesItemsManager(ICommandFactory commandFactory)
            : base(commandFactory)
        {
        }

        /// <summary>
        /// New rows start blank, so they fail validation until a name and URL are filled in.
        /// </summary>
        protected override RemoteViewModel CreateNewItem() => new RemoteViewModel();
    }

    public class RemotesManagerViewModel : DialogViewModelBase
    {
        private TaskCommand<RemoteViewModel> _setDefaultCommand;

        public RemotesManagerViewModel(ICommandFactory commandFactory)
            : base(commandFactory)
        {
            ItemsManager = new RemotesItemsManager(commandFactory);
            ItemsManager.OnItemPropertyChanged += ItemsManager_OnItemPropertyChanged;
            ItemsManager.PropertyChanged += ItemsManager_PropertyChanged;
            OkCommandCaption = Resources.Save;
            OkCommandTooltip = Resources.SaveTooltip;
            Title = Resources.ManageRemotes;
        }

        public RemoteViewModel DefaultRemote { get; private set; }
        public RemoteModel OriginalDefaultRemote { get; private set; }
        public RemotesItemsManager ItemsManager { get; }

        public TaskCommand<RemoteViewModel> SetDefaultCommand
        {
            get
            {
                // Created on first access and cached, so every binding gets the same command
                // instance.
                return _setDefaultCommand ??
                       (_setDefaultCommand =
                           _commandFactory.CreateTaskCommand<RemoteViewModel>(
                               async model => await SetDefaultCommandExecute(model)));
            }
        }

        public void Init(IReadOnlyCollection<RemoteModel> remotes, RemoteModel defaultRemote = null)
        {
            // Current and original values are both recorded so later edits can be compared; for
            // example FilterChanges leaves a URL alone while it still equals OriginalUrl.
            ItemsManager.Init(remotes, (r, vm) =>
            {
                vm.Url = r.Url;
                vm.OriginalUrl = r.Url;
                vm.Name = r.Name;
                vm.OriginalName = r.Name;

            });

            OriginalDefaultRemote = defaultRemote;

            // The default is matched by name; if no row has that name, or no default is passed,
            // DefaultRemote keeps its previous value, while OriginalDefaultRemote always takes the
            // passed value.
            if (defaultRemote != null)
            {
                DefaultRemote = ItemsManager.Items.FirstOrDefault(r => r.Name == defaultRemote.Name);
                if (DefaultRemote != null)
                {
                    DefaultRemote.IsDefault = true;
                }
            }
        }

        internal async Task SetDefaultCommandExecute(RemoteViewModel remoteModel)
        {
            // Clears the flag on every row before setting it on the chosen one, so this command
            // leaves exactly one row marked default.
            ItemsManager.Items.ForEach(r => r.IsDefault = false);
            remoteModel.IsDefault = true;
            DefaultRemote = remoteModel;
        }

        /// <summary>
        /// Checks in order: the first invalid row, then duplicate names. The editor row's error is
        /// only shown as a tooltip and does not block, and Save stays disabled while the list is
        /// empty.
        /// </summary>
        protected override bool OkCommand_CanExecute(object parameter)
        {
            OkCommandTooltip = null;

            var (invalidRemote, error) = ItemsManager.GetFirstError();
            if (invalidRemote != null || error != null)
            {
                OkCommandTooltip = error;
                return false;
            }

            if (GetSameNameError() != null)
            {
                OkCommandTooltip = Resources.RemoveSameNameError;
                return false;
            }

            OkCommandTooltip = ItemsManager.EditorItem?.Error;
            return ItemsManager.Items.Count > 0;
        }

        protected override void OkCommand_Execute(object parameter)
        {
            // The checks run again here, and on failure the offending row is selected instead of
            // saving; for duplicates the last row of the first repeated name is selected.
            var (invalidRemote, error) = ItemsManager.GetFirstError();
            if (invalidRemote != null || error != null)
            {
                ItemsManager.SelectedItem = invalidRemote;
                return;
            }
            var sameNameGroup = GetSameNameError();
            if (sameNameGroup != null)
            {
                ItemsManager.SelectedItem = sameNameGroup.Last();
                return;
            }

            // URLs are normalised only after all checks pass.
            ItemsManager.Items.ForEach(remote => remote.FilterChanges());

            base.OkCommand_Execute(parameter);
        }

        private IGrouping<string, RemoteViewModel> GetSameNameError()
        {
            // Groups by exact, case-sensitive name; for example origin, upstream, origin gives the
            // origin group with two rows. Returns null when all names differ.
            return ItemsManager.Items
                .GroupBy(r => r.Name)
                .Where(g => g.Count() > 1)
                .FirstOrDefault();
        }

        private void ItemsManager_OnItemPropertyChanged(object sender, PropertyChangedEventArgs e) => OkCommand.RaiseCanExecuteChanged();
        private void ItemsManager_PropertyChanged(object sender, PropertyChangedEventArgs e) => OkCommand.RaiseCanExecuteChanged();
    }

    public class RemoteViewModel : NotifyPropertyChangedImpl, IDataErrorInfo, ICopyFrom<RemoteViewModel>
    {
        /// <summary>
        /// Shared by all rows. Order matters: the first validator's error is the one reported, and
        /// the first accepting validator supplies the filtered URL.
        /// </summary>
        private static readonly IPathValidator[] _uriValidators
            = { new UriPathValidator(), new SshUriValidator() };

        private readonly Func<string>[] _errorSources;

        private bool _isDefault;
        private string _name;
        private string _url;

        public RemoteViewModel()
        {
            // Name is listed before Url, so Error reports a name problem first.
            _errorSources = new Func<string>[] { () => this["Name"], () => this["Url"] };
        }

        /// <summary>
        /// Null when both fields are valid, because the indexer returns empty strings on success.
        /// </summary>
        public string Error => _errorSources
            .Select(f => f())
            .Where(err => !string.IsNullOrEmpty(err))
            .FirstOrDefault();

        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(Name):
                        if (string.IsNullOrEmpty(Name))
                            return Resources.RemoveEmptyNameError;
                        // The name is checked as part of a refs/ path, so names Git refuses in a
                        // reference, such as one containing "..", are rejected.
                        if (!Reference.IsValidName($"refs/{Name}"))
                            return Resources.InvalidRemoteName;

                        break;
                    case nameof(Url):
                        if (string.IsNullOrEmpty(Url))
                            return Resources.RemoveEmptyUrlError;

                        // A URL passes if any validator accepts it; only when all fail is an error
                        // returned, and then it is the HTTP-style validator's message.
                        var validationResults = _uriValidators.Select(v => v.Validate(Url)).ToList();
                        if (validationResults.All(r => !string.IsNullOrEmpty(r.Error)))
                        {
                            return validationResults.First().Error;
                        }
                        break;
                }

                // Unknown column names also yield an empty string, meaning no error.
                return string.Empty;
            }
        }

        public string Description => IsDefault ? Resources.DefaultRemoteTag : string.Empty;

        public bool IsDefault
        {
            get => _isDefault;
            set
            {
                if (SetIfChanged(value, ref _isDefault))
                {
                    OnPropertyChanged(nameof(Description));
                }
            }
        }

        public string Name { get => _name; set => SetIfChanged(value, ref _name); }
        public string OriginalName { get; set; }
        public string OriginalUrl { get; set; }
        public string Url { get => _url; set => SetIfChanged(value, ref _url); }

        public void CopyFrom(RemoteViewModel other)
        {
            // IsDefault is not copied, so a copy never carries the default mark.
            Name = other.Name;
            OriginalName = other.OriginalName;
            OriginalUrl = other.OriginalUrl;
            Url = other.Url;
        }

        public void FilterChanges()
        {
            // An unchanged URL is kept as typed. An edited one is replaced by the first accepting
            // validator's filtered path, and stays as typed if no validator accepts it or the
            // filtered path is empty.
            if (Url == OriginalUrl)
            {
                return;
            }

            var firstSuitable = _uriValidators.Select(v => v.Validate(Url))
                .FirstOrDefault(r => string.IsNullOrEmpty(r.Error));

            if (!string.IsNullOrEmpty(firstSuitable?.FilteredPath))
            {
                Url = firstSuitable.FilteredPath;
            }
        }
    }
}
