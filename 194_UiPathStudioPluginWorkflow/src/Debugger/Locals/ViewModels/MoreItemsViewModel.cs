using System;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.Models;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Locals.ViewModels
{
    /// <summary>
    /// A synthetic, non-value node representing one collection's "More items..." control.
    /// Expanding it invokes <see cref="_loadNextPage"/> to load the next page.
    /// </summary>
    internal sealed class MoreItemsViewModel : LocalValueViewModel
    {
        private readonly Func<Task> _loadNextPage;

        public MoreItemsViewModel(LocalValueViewModelEnvironment env, string displayName, Func<Task> loadNextPage)
            : base(env)
        {
            DisplayName = displayName;
            // Non-value node: the empty value keeps it from showing one.
            Value = string.Empty;
            _loadNextPage = loadNextPage;

            // Lazy node: the dummy child lets WPF show the expander arrow, OnExpanding swaps it
            // out and loads the next page.
            Items.Add(DummyNode);
        }

        public override bool CanHaveChildItems() => true;

        public override bool IsEditable => false;

        public override async Task OnExpanding()
        {
            // Any later expansion, once the dummy is gone, does nothing.
            if (!Items.Contains(DummyNode))
            {
                return; // Only the first expansion loads the page.
            }

            // Cleared before loading so a second expansion during the await takes the early return
            // and cannot load the page twice.
            Items.Clear();

            if (_loadNextPage is null)
            {
                return;
            }

            try
            {
                await _loadNextPage();
            }
            catch
            {
                // Loading the next page failed; restore this node so the branch is not left stuck
                // with no children and no way to retry.
                if (!Items.Contains(DummyNode))
                {
                    Items.Add(DummyNode);
                }

                // Collapsing together with the restored dummy lets the next expand retry the load.
                IsExpanded = false;
            }
        }
    }
}
