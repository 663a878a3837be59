/*
 * Request contract like CallbackRequestBase, except that Process also receives an IBrowser along
 * with the InputMessage and returns a task of RequestResult<BaseResponse>.
 */
using System.Threading.Tasks;
using UiPath.Code.Shared.BrowserRequests;
using WebAppDotNetHook.Shared;

namespace UiPath.WebAppDotNetHook
{
    internal interface CallbackRequestWithBrowserBase : IRequest
    {
        Task<RequestResult<BaseResponse>> Process(IBrowser browser, InputMessage inputMessage);
    }
}
