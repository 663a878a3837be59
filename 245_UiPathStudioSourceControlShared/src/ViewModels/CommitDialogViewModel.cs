/*
 * Drives the commit dialog on top of the shared changes dialog, adding a commit message
 * requirement and a toggle for unversioned files. The constructor reads the general settings once,
 * keeping a snapshot copy and deriving the toggle's default from them and from the pending
 * changes. Changing the toggle refreshes the changes tree, where the extra filter and IsIncluded
 * drop unversioned entries while it is off. On closing, a value the user set explicitly is written
 * back to the settings service, but only when the settings differ from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Shared.Threading;
using UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations;
using UiPath.Studio.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Extensions;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class CommitDialogViewModel : ChangesDialogViewModel, ICheckInDialogResult
    {
        private readonly GeneralSettings _originalSettings;
        private readonly ISettingsService _settingsService;
        /// <summary>
        /// Holds the toggle as a default taken from settings plus an optional explicit value set
        /// through ShowUnversionedFiles; the explicit value stays null until the user changes it.
        /// </summary>
        private readonly ValueWithDefault<bool> _showUnversionedFiles;

        public CommitDialogViewModel(ICheckInDialogArgs args, ChangesDialogViewModelServices services) : base(
            args, services)
        {
            _originalSettings = new GeneralSettings();
            _showUnversionedFiles = new ValueWithDefault<bool>();
            _settingsService = services.SettingsService;
            Title = args.Title ?? Resources.CommitChangesTitle;
            ShowCommitMessageBox = true;
            OkCommandCaption = Resources.CheckIn;
            HasShowUnversionedFiles = true;
            // Must run before the toggle is read, because it fills both the snapshot used by
            // SaveSettings and the toggle's default.
            ApplySettings();
            CommitMessage = args.CommitMessage;
        }

        public bool ShowUnversionedFiles
        {
            get => _showUnversionedFiles.ResolvedValue;
            set
            {
                // Skips equal assignments so the property notification and tree refresh happen
                // only on a real change.
                if (_showUnversionedFiles.ExplicitValue != value)
                {
                    _showUnversionedFiles.ExplicitValue = value;
                    OnShowUnversionedFilesChanged();
                }
            }
        }

        public override bool IsIncluded(IChangeTreeNode item)
        {
            if (!ShowUnversionedFiles && item.Status == Status.Unversioned)
                return false;
            return base.IsIncluded(item);
        }

        protected override bool OkCommand_CanExecute(object parameter)
        {
            // A blank or whitespace-only message disables OK and sets the tooltip explaining why,
            // before the base checks run.
            if (string.IsNullOrWhiteSpace(CommitMessage))
            {
                OkCommandTooltip = Resources.NoCommitMessageWarning;
                return false;
            }

            return base.OkCommand_CanExecute(parameter);
        }

        public override IEnumerable<ShouldStopAction<IChangeTreeNode>> GetFilters()
        {
            foreach (var filter in base.GetFilters())
                yield return filter;
            yield return GetShowUnversionedFilter();
        }

        private ShouldStopAction<IChangeTreeNode> GetShowUnversionedFilter()
        {
            // Returning false keeps the walk going; while unversioned files are hidden, an
            // unversioned node is made invisible, and any invisible node returns true.
            return item =>
            {
                if (ShowUnversionedFiles) return false;
                if (item.Model.Status == Status.Unversioned)
                    item.IsVisible = false;
                return !item.IsVisible;
            };
        }

        protected override void OnClosingInternal(bool? dialogResult)
        {
            SaveSettings();
            base.OnClosingInternal(dialogResult);
        }

        private void ApplySettings()
        {
            var settings = _settingsService.GetSettingObject<GeneralSettings>();
            _originalSettings.CopyFrom(settings);
            var hasAnyChanges = _args.Changes.Any(c => c.Status != Status.Unversioned);
            // Unversioned files are shown even when the setting is off if no other changes exist;
            // for example, with the setting false and only unversioned changes, hasAnyChanges is
            // false and the default becomes true.
            _showUnversionedFiles.DefaultValue = settings.ShowUnversionedFiles || !hasAnyChanges;
        }

        private void OnShowUnversionedFilesChanged()
        {
            OnPropertyChanged(nameof(ShowUnversionedFiles));
            // The refresh is started without awaiting it, so the setter returns before the tree is
            // rebuilt.
            Refresh().DoNotAwait();
        }

        private void SaveSettings()
        {
            var settings = _settingsService.GetSettingObject<GeneralSettings>();
            // Only an explicit choice is persisted; a derived default, such as one forced by
            // having no versioned changes, never overwrites the stored setting.
            if (_showUnversionedFiles.ExplicitValue != null)
                settings.ShowUnversionedFiles = _showUnversionedFiles.ExplicitValue.Value;
            if (_originalSettings.Equals(settings))
                return;
            _settingsService.SetSettingObject(settings);
        }
    }
}
