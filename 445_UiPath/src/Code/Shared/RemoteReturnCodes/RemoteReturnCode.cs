/*
 * Lists the remote control result codes. RDP_CTRL_SUCCESS is 0, and each failure takes the next
 * value, up to RDP_CTRL_WINDOW_NOT_FOUND at 7.
 */
namespace UiPath.Code.Shared.RemoteReturnCodes
{
    enum RemoteReturnCode
    {
        RDP_CTRL_SUCCESS = 0,
        RDP_CTRL_CLIENT_VERSION_MISMATCH,
        RDP_CTRL_REQUEST_COMMUNICATION_ERROR,
        RDP_CTRL_ELEMENT_NOT_FOUND,
        RDP_CTRL_ELEMENT_NO_LONGER_VALID,
        RDP_CTRL_BROWSER_NOT_FOUND,
        RDP_CTRL_BROWSER_NO_LONGER_VALID,
        RDP_CTRL_WINDOW_NOT_FOUND
    }
}
