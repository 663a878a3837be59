/*
 * Declares two parameterless asynchronous calls that each produce a token string, for different
 * client purposes.
 */
using System.Threading.Tasks;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface ITokenGeneratorService
    {
        Task<string> GenerateClientManagementTokenAsync();
        Task<string> GenerateOrchestratorClientTokenAsync();
    }
}
