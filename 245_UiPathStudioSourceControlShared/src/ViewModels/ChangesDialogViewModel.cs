/*
 * Holds the state behind a dialog that lists source-control changes in a tree, lets the user pick
 * some, and returns them as the dialog result. The tree is built by a factory that takes this
 * object as its client, so the tree calls back into GetChanges, GetFilters, IsIncluded, the
 * context-menu actions and the double-click handler. The OK command is enabled only while the tree
 * reports a selected change. Confirming copies that selection into SelectedChanges before the base
 * class closes the dialog. Showing a diff goes through an injected UI service, and any failure
 * there is traced rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.Shared.ViewModels;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;
using UiPath.Studio.SourceControl.Shared.LocalizationResources;
using static UiPath.Shared.ExceptionMethods;
using ActionControlDescription = UiPath.Studio.Contracts.Desktop.ActionControlDescription;
using ShouldStopAction = UiPath.Studio.App.Desktop.TreeNodes.TreeNodeOperations.ShouldStopAction<UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree.IChangeTreeNode>;

namespace UiPath.Studio.SourceControl.Shared.ViewModels
{
    public class ChangesDialogViewModel : DialogViewModelBase, IChangesSelectionDialogResult, IChangesTreeViewModelClient
    {
        private string _commitMessage;
        /// <summary>
        /// Supplies the change list that GetChanges hands to the tree; protected so subclasses can
        /// read the other dialog arguments.
        /// </summary>
        protected readonly IChangesDialogArgs _args;

        public ChangesDialogViewModel(IChangesDialogArgs args,
            ChangesDialogViewModelServices services) : base(services.CommandFactory)
        {
            _showChangesUiService = services.ShowChangesUiService;
            _controlDescriptionFactory = services.ControlDescriptionFactory;
            // Runs as an async task command tagged for analytics; its can-execute check admits any
            // non-null change.
            ShowChangesCommand = services.CommandFactory.CreateTaskCommand<IChange>(ShowChangesExecute, ShowChangesCanExecute)
                .WithAnalytics("SourceControl_ShowChanges");
            SelectCommand = _commandFactory.CreateCommand<SelectParam>(SelectCommand_Execute);
            Tree = services.TreeFactory(this);
            _args = args;
        }
        
        public string CommitMessage
        {
            get => _commitMessage;
            // Each new message makes the OK command re-evaluate whether it is available.
            set
            {
                _commitMessage = value;
                OnPropertyChanged();
                InvalidateOkCommand();
            }
        }

        public bool HasShowUnversionedFiles { get; set; }

        public ICommand SelectCommand { get; }

        public IChange[] SelectedChanges { get; private set; }
        public TaskCommand<IChange> ShowChangesCommand { get; }

        public bool ShowCommitMessageBox { get; set; }

        public IChangesTreeViewModel Tree { get; set; }

        public IInfoBarService Infobar { get; set; }

        /// <summary>
        /// Called once the dialog's changes view is loaded and <see cref="Infobar"/> is set.
        /// </summary>
        public virtual void OnShown()
        {
        }
        
        /// <summary>
        /// Returns an already completed task holding a List copy of the argument changes, so the
        /// tree works on a snapshot.
        /// </summary>
        public Task<IReadOnlyCollection<IChange>> GetChanges() => Task.FromResult<IReadOnlyCollection<IChange>>(_args.Changes.ToList());

        /// <summary>
        /// Applies no filters by default; subclasses override this to hide nodes.
        /// </summary>
        public virtual IEnumerable<ShouldStopAction> GetFilters()
        {
            yield break;
        }

        /// <summary>
        /// Only change nodes get the single "show changes" menu entry; a null item or any other
        /// node kind gets an empty sequence.
        /// </summary>
        public IEnumerable<ActionControlDescription> GetSingleSelectMenuActions(TreeNodeViewModel<IChangeTreeNode> item)
        {
            if (item?.Model is ChangeNode node)
                yield return CreateCompareWithLatest(node);
        }

        /// <summary>
        /// Returns true only when it actually opened a diff, so a false result leaves the
        /// double-click to the tree's default handling.
        /// </summary>
        public bool HandleItemDoubleClick(TreeNodeViewModel<IChangeTreeNode> item)
        {
            if ((item?.Model as ChangeNode)?.Change is IChange innerChange && ShowChangesCommand.CanExecute(innerChange))
            {
                ShowChangesCommand.Execute(innerChange);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every node counts as included unless a subclass narrows this.
        /// </summary>
        public virtual bool IsIncluded(IChangeTreeNode item) => true;

        protected override bool OkCommand_CanExecute(object parameter)
        {
            // With nothing selected, OK stays disabled and its tooltip says why; otherwise the
            // base class decides.
            if (!CheckHasSelectedChages())
            {
                OkCommandTooltip = Resources.NoChangesSelected;
                return false;
            }

            return base.OkCommand_CanExecute(parameter);
        }
        /// <summary>
        /// True when the selection's first element is not null; a null sequence or an empty one
        /// gives false.
        /// </summary>
        protected virtual bool CheckHasSelectedChages() => GetSelectedChanges()?.FirstOrDefault() != null;

        protected override void OkCommand_Execute(object parameter)
        {
            // Copies the selection into an array before the base close, so callers can still read
            // the result after the dialog is gone.
            SelectedChanges = GetSelectedChanges().ToArray();
            base.OkCommand_Execute(parameter);
        }

        internal async Task Refresh() { await Tree.RefreshAsync(); }

        private ActionControlDescription CreateCompareWithLatest(ChangeNode node)
        {
            return _controlDescriptionFactory.CreateCommandDescription(Resources.ShowChangesLauncherLabel, ShowChangesCommand, node.Change, "ShowChangesIcon");
        }

        private IEnumerable<IChange> GetSelectedChanges() => Tree.GetSelectedChanges();

        private void SelectCommand_Execute(SelectParam param)
        {
            // SelectParam.All selects every node; any other value clears the whole selection.
            var select = param == SelectParam.All;
            Tree.SelectAll(select);
        }

        private bool ShowChangesCanExecute(IChange change) => change != null;
        private readonly IShowChangesUiService _showChangesUiService;
        private readonly IControlDescriptionFactory _controlDescriptionFactory;

        private async Task ShowChangesExecute(IChange change)
        {
            try
            {
                // An exception from the UI service is traced and swallowed, so the command never
                // ends up faulted.
                await _showChangesUiService.ShowChanges(change);
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }
    }
}
