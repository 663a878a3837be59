using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.State
{
    /// <summary>
    /// A view model that reloads its content on demand.
    /// </summary>
    public interface IRefreshable
    {
        /// <summary>Starts a refresh without waiting for it.</summary>
        void Refresh();

        Task RefreshAsync();

        /// <summary>Raised when a refresh has ended.</summary>
        event System.EventHandler RefreshCompleted;
    }
}
