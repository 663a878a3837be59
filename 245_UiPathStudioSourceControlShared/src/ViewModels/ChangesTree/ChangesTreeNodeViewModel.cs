/*
 * Tri-state check box for a changes tree node that keeps parents and children consistent. Setting
 * a node pushes the value down to its children. Each ancestor then recomputes itself from its
 * children: if all are equal it takes that value, and a mix or an indeterminate first child gives
 * null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using TelemetryClient.Util;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree
{
    public class ChangesTreeNodeViewModel : TreeNodeViewModel<IChangeTreeNode>
    {
        private bool? _isChecked;
        /// <summary>
        /// Cleared while a node adopts its children's common value, so that value is not written
        /// back down into them.
        /// </summary>
        private bool _enableDownSync = true;

        public ChangesTreeNodeViewModel(TreeNodeViewModel<IChangeTreeNode> parent, IChangeTreeNode model, DrawingImage icon) : base(parent, model, icon)
        {
        }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (SetIfChanged(value, ref _isChecked))
                {
                    SyncTree(value);
                }
            }
        }

        public DrawingImage FileIcon { get; set; }

        private IEnumerable<ChangesTreeNodeViewModel> GetChangeChildren()
        {
            return Children.OfType<ChangesTreeNodeViewModel>();
        }

        private void SyncFromChildren()
        {
            if (Children.Count == 0)
                return;

            // Example: children true, true, false give null, and three false give false. A null
            // first child goes straight to null.
            var valueToCheck = GetChangeChildren().First().IsChecked;
            if (valueToCheck == null)
            {
                IsChecked = null;
                return;
            }

            if (GetChangeChildren().All(s => s.IsChecked == valueToCheck))
            {
                try
                {
                    _enableDownSync = false;
                    IsChecked = valueToCheck;
                }
                finally
                {
                    _enableDownSync = true;
                }
            }
            else
            {
                IsChecked = null;
            }
        }

        private void SyncTree(bool? value)
        {
            // A null value, as set on a mixed parent, is never pushed down, so the children keep
            // their own states.
            if (_enableDownSync && _isChecked != null)
            {
                Children.OfType<ChangesTreeNodeViewModel>().ForEach(c => c.IsChecked = value);
            }

            if (Parent is ChangesTreeNodeViewModel parent)
            {
                parent.SyncFromChildren();
            }
        }
    }
}
