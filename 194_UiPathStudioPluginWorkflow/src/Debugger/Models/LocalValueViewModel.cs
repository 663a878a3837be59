using System.Collections.ObjectModel;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.BaseClasses;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Models
{
    /// <summary>
    /// What the nodes of one locals tree share.
    /// </summary>
    internal sealed class LocalValueViewModelEnvironment
    {
    }

    /// <summary>
    /// One node of the debugger's locals tree: a name, its value shown as text, and its children.
    /// Expanding a node (IsExpanded set to true) runs OnExpanding, where a lazy node loads its children.
    /// </summary>
    internal class LocalValueViewModel : NotifyPropertyChangedImpl
    {
        /// <summary>
        /// The placeholder child of a node whose children are not loaded yet: it lets the tree show
        /// the expander arrow.
        /// </summary>
        protected static readonly LocalValueViewModel DummyNode = new LocalValueViewModel(null);

        private string _displayName;
        private string _value;
        private bool _isExpanded;

        public LocalValueViewModel(LocalValueViewModelEnvironment env)
        {
            Environment = env;
        }

        protected LocalValueViewModelEnvironment Environment { get; }

        public ObservableCollection<LocalValueViewModel> Items { get; } = new ObservableCollection<LocalValueViewModel>();

        public string DisplayName
        {
            get => _displayName;
            set => SetIfChanged(value, ref _displayName);
        }

        public string Value
        {
            get => _value;
            set => SetIfChanged(value, ref _value);
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (SetIfChanged(value, ref _isExpanded) && value)
                {
                    _ = OnExpanding();
                }
            }
        }

        public virtual bool IsEditable => true;

        public virtual bool CanHaveChildItems() => Items.Count > 0;

        public virtual Task OnExpanding() => Task.CompletedTask;
    }
}
