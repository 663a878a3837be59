using System.Threading.Tasks;

namespace UiPath.Studio.Tests.Common.Net6Windows.IsolationUtils
{
    /// <summary>
    /// Starts the isolation host process, runs in it and closes it.
    /// </summary>
    public interface ITestHostProcessController : IIsolationRun
    {
        Task<bool> Initialize();

        Task Close();
    }
}
