/*
 * Contract for registering the Solman COM component; the task yields whether it succeeded.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    public interface ISolmanRegistrationService
    {
        Task<bool> RegisterCOMComponent();
    }
}
