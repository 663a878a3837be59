/*
 * Posts an OmsRequestDto, a status plus a hard-delete flag, to a callback URL that the caller
 * supplies.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    using System.Threading.Tasks;
    using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;

    public interface IOmsClient
    {
        Task ExecuteCallbackAsync(string callbackUrl, OmsRequestDto omsRequestDto);
    }
}
