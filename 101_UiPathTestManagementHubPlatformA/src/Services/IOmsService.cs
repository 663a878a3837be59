/*
 * Sends an OmsRequestDto status update to a callback URL at service level.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;

    public interface IOmsService
    {
        Task UpdateStatusOnOmsAsync(string callbackUrl, OmsRequestDto omsRequestDto);
    }
}
