/*
 * Declares an application service that returns login information for the current session.
 */
using System.Threading.Tasks;
using Abp.Application.Services;
using UiPath.Orchestrator.Application.Sessions.Dto;

namespace UiPath.Orchestrator.Application.Sessions
{
    public interface ISessionAppService : IApplicationService
    {
        Task<GetCurrentLoginInformationsOutput> GetCurrentLoginInformations();
    }
}
