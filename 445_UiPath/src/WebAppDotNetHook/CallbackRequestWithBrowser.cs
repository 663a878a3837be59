/*
 * Adapts a strongly typed asynchronous handler to an untyped browser-request entry point. Process
 * parses the raw JSON input into the request type and bundles it with the browser and the input
 * message. It then awaits the handler and widens its typed result into a base-response result. If
 * the input does not parse, Process logs it and returns an input-error result without calling the
 * handler.
 */
using UiPath.Code.Shared.BrowserRequests;
using System;
using System.Threading.Tasks;


namespace UiPath.WebAppDotNetHook
{
    /// <summary>
    /// Immutable bundle, so the handler gets the browser, the raw input and the parsed request
    /// through a single argument.
    /// </summary>
    class HandlerWithBrowserArgs<RequestType>
        where RequestType : BaseRequest
    {
        public IBrowser Browser { get; private set; }
        public InputMessage InputMessage { get; private set; }
        public RequestType Request { get; private set; }

        public HandlerWithBrowserArgs(IBrowser browser, InputMessage input, RequestType request)
        {
            Browser = browser;
            InputMessage = input;
            Request = request;
        }
    }

    class CallbackRequestWithBrowser<RequestType, ResponseType> : CallbackRequestWithBrowserBase, IRequest
        where RequestType : BaseRequest
        where ResponseType : BaseResponse
    {
        // as of C# 6.0, this can't be less manual
        private readonly Func<HandlerWithBrowserArgs<RequestType>, Task<RequestResult<ResponseType>>> _handlerFunc;
        public CallbackRequestWithBrowser(Func<HandlerWithBrowserArgs<RequestType>, Task<RequestResult<ResponseType>>> handlerFunc)
        {
            _handlerFunc = handlerFunc;
        }


        /// <summary>
        /// Explicit interface implementation, so it can only be called through the interface type,
        /// never on the concrete class.
        /// </summary>
        async Task<RequestResult<BaseResponse>> CallbackRequestWithBrowserBase.Process(IBrowser browser, InputMessage inputMessage)
        {
            // Deserialize input and make sure everything parses
            RequestType request;
            if (!JsonTools.JObjectTo(inputMessage.RequestRaw, out request)) {
                return Error(RequestResultCode.InputErrorJsonParse,
                    "could not parse input json: " + inputMessage.RequestRaw?.ToString());
            }

            // Call the handler function which has been assigned at creation time
            HandlerWithBrowserArgs<RequestType> args = new HandlerWithBrowserArgs<RequestType>(browser, inputMessage, request);
            RequestResult<ResponseType> handlerResult = await _handlerFunc(args);

            // convert the output to base
            return handlerResult.Data != null ?
                new RequestResult<BaseResponse>(handlerResult.Data) :
                new RequestResult<BaseResponse>(handlerResult.Status);
        }

        /// <summary>
        /// Logs the code and the reason, then returns a result that carries only the code.
        /// </summary>
        private static RequestResult<BaseResponse> Error(RequestResultCode code, string errorMsg)
        {
            WebAppLogger.Error($"Returning {code.ToString()} because {errorMsg}");
            return new RequestResult<BaseResponse>(code);
        }
    }
}
