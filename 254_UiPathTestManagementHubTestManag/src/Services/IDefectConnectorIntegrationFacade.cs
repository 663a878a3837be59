/*
 * Declares a single asynchronous operation that turns a CreateDefectFromTestCaseLog command into a
 * DefectDto, the same signature as IDefectFacade.CreateAsync.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Services
{
    public interface IDefectConnectorIntegrationFacade
    {
        Task<DefectDto> CreateAsync(CreateDefectFromTestCaseLog createDefectFromTestCaseLog);
    }
}
