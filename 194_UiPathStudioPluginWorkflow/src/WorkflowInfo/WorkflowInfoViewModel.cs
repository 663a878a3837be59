/*
 * Dialog view model for editing a workflow's tooltip and help link. The properties edit one
 * WorkflowInformation instance that the serializer loads, or a new empty one, and the validator
 * holds that same instance. The validator therefore always sees the current values, which
 * IDataErrorInfo exposes per property. Save is enabled only while both values are valid; it writes
 * the values back through the serializer and closes the dialog.
 */
using System.ComponentModel;
using System.IO;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Serializer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.ViewModels;
using WorkflowInformation = UiPath.StudioCommon.ActivitiesMetadata.WorkflowInformation;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo
{
    internal class WorkflowInfoViewModel : DialogViewModelBase, IDataErrorInfo
    {
        private readonly IWorkflowInfoSerializer _serializer;
        private readonly WorkflowInformation _workflowInfo;
        private readonly WorkflowInfoValidator _validator;

        public WorkflowInfoViewModel(IWorkflowInfoSerializer serializer, ICommandFactory commandFactory)
            : base(commandFactory)
        {
            _serializer = serializer;
            
            // The command is created before _validator is assigned; the null-conditional makes
            // CanExecute false until the validator exists.
            SaveCommand = commandFactory.CreateCommand(ExecuteSave, () => _validator?.IsValid == true);
            // The setters change this instance in place, so the validator built from it needs no
            // rebuilding.
            _workflowInfo = _serializer.GetWorkflowInformation() ?? new WorkflowInformation();
            _validator = new WorkflowInfoValidator(_workflowInfo);
            WindowTitle = string.Format(strings.WorkflowInfoViewModel_WindowTitleFormat, Path.GetFileNameWithoutExtension(_serializer.FilePath));
        }

        public string WindowTitle { get; }

        public string Tooltip
        {
            get { return _workflowInfo.Tooltip; }
            set
            {
                // PropertyChanged and the CanExecute refresh are raised only on a real change,
                // which re-evaluates whether Save is allowed.
                if (value != _workflowInfo.Tooltip)
                {
                    _workflowInfo.Tooltip = value;
                    OnPropertyChanged();
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string HelpLink
        {
            get { return _workflowInfo.HelpLink; }
            set
            {
                // The value is trimmed before the comparison, so " x " and "x" count as equal;
                // whitespace-only input becomes an empty string, not null.
                value = value?.Trim();
                if (value != _workflowInfo.HelpLink)
                {
                    _workflowInfo.HelpLink = value;
                    OnPropertyChanged();
                    SaveCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public Command SaveCommand { get; private set; }

        /// <summary>
        /// There is no object-level error; errors are reported per property through the indexer.
        /// </summary>
        public string Error => null;

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(Tooltip):
                        return _validator?.GetTooltipValidationError();
                    case nameof(HelpLink):
                        return _validator?.GetHelpLinkValidationError();
                }

                // Property names other than these two report no error.
                return null;
            }
        }

        private void ExecuteSave()
        {
            // Only when both values are null does the serializer receive null; an empty string is
            // not null, so it still produces an object. A new WorkflowInformation is passed
            // instead of the edited instance.
            if (Tooltip == null && HelpLink == null)
            {
                _serializer.SetWorkflowInformation(null);
            }
            else
            {
                _serializer.SetWorkflowInformation(new WorkflowInformation
                {
                    HelpLink = HelpLink,
                    Tooltip = Tooltip,
                });
            }

            RequestClose(true);
        }
    }
}
