using UiPath.Code.Shared.BrowserRequests;

namespace UiPath.WebAppDotNetHook
{
    /// <summary>
    /// How a request went on the hook's side; the answer of the page, if any, travels beside it.
    /// </summary>
    enum RequestResultCode
    {
        Success = 0,
        Fail,
        InputErrorJsonParse,
        RequestRepeatJsonParseError,
        ScriptEvalTimeout
    }

    /// <summary>
    /// A typed answer: data that came back is a success, else only the status is set.
    /// </summary>
    class RequestResult<T>
    {
        public RequestResultCode Status { get; }
        public T Data { get; }

        public RequestResult(T data)
        {
            Status = RequestResultCode.Success;
            Data = data;
        }

        public RequestResult(RequestResultCode status)
        {
            Status = status;
        }
    }

    /// <summary>
    /// An answer as the frame gave it, before parsing: the page's JSON text as Data.
    /// </summary>
    class RequestResultRaw
    {
        public RequestResultCode Status { get; }
        public object Data { get; }

        public RequestResultRaw(RequestResultCode status, object data = null)
        {
            Status = status;
            Data = data;
        }
    }

    /// <summary>
    /// A request the hook can serve.
    /// </summary>
    interface IRequest
    {
    }

    /// <summary>
    /// One message read from the pipe: the request as raw JSON.
    /// </summary>
    class InputMessage
    {
        public Newtonsoft.Json.Linq.JObject RequestRaw { get; }

        public InputMessage(Newtonsoft.Json.Linq.JObject requestRaw)
        {
            RequestRaw = requestRaw;
        }
    }
}
