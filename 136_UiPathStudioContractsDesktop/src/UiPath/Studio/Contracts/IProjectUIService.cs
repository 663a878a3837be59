using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The project tree as it is shown (the shell implements it).
    /// </summary>
    public interface IProjectUIService : UiPath.Studio.Contracts.Desktop.IInfoBarService
    {
        /// <summary>Starts a refresh of the project tree; the callback (when given) runs once it is done.</summary>
        void Refresh(System.Func<Task> afterRefresh = null);

        /// <summary>Reads the project's items again.</summary>
        Task RefreshAsync();

        /// <summary>Shows the items' changed state.</summary>
        Task RefreshItemsAsync(IEnumerable<IProjectItem> items);

        /// <summary>Raised when a refresh of the project panel has ended.</summary>
        event System.EventHandler RefreshCompleted;

        /// <summary>Raised when the items' badges have been drawn again.</summary>
        event System.EventHandler BadgesUpdated;

        /// <summary>Redraws the items' icons.</summary>
        Task RefreshItemIconAsync(IEnumerable<IProjectItem> items);

        /// <summary>Redraws the items' names (dimmed or not).</summary>
        Task RefreshDisplayNameOpacityAsync(IEnumerable<IProjectItem> items);

        /// <summary>Redraws whether the items stand apart (such as the entry point).</summary>
        Task RefreshItemsIsDistinctAsync(IEnumerable<IProjectItem> items);

        /// <summary>Redraws the items' icons (dimmed or not).</summary>
        Task RefreshItemIconOpacityAsync(IEnumerable<IProjectItem> items);

        /// <summary>The items of the project tree that match.</summary>
        IEnumerable<IProjectItem> GetItems(System.Func<IProjectItem, bool> predicate);
    }
}
