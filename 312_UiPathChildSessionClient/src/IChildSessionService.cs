using System.Threading;
using System.Threading.Tasks;

namespace UiPath.ChildSession.Client
{
    /// <summary>
    /// What the child session service offers over its pipe to the client in the main session.
    /// </summary>
    public interface IChildSessionService
    {
        /// <summary>
        /// Starts a process in the child session and returns its id.
        /// </summary>
        Task<int> StartProcess(string fileName, string arguments, CancellationToken ct = default);

        /// <summary>
        /// Shows the window that leads back to the main desktop.
        /// </summary>
        Task ShowSwitchDesktopForm();
    }
}
