using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.State
{
    /// <summary>
    /// A view model that reloads its content on demand.
    /// </summary>
    public interface IRefreshable
    {
        Task RefreshAsync();
    }
}
