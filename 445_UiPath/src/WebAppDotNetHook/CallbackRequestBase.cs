/*
 * Request contract whose Process turns an InputMessage into an asynchronous
 * RequestResult<BaseResponse>.
 */
using System.Threading.Tasks;
using UiPath.Code.Shared.BrowserRequests;

namespace UiPath.WebAppDotNetHook
{
    interface CallbackRequestBase : IRequest
    {
        Task<RequestResult<BaseResponse>> Process(InputMessage inputMessage);
    }
}
