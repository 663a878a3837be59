/*
 * Routes each request to a handler by name. Handlers are stored under their Name(), and the
 * request path with all slashes removed is the lookup key. Each request runs on a pool task, so
 * the listener callback returns at once. OPTIONS preflight requests get CORS headers and no
 * handler call. Other requests run the handler, and an exception sets status 500. The response is
 * closed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.Shared.Impl
{
    public class RequestDispatcher : IRequestDispatcher
    {
        /// <summary>
        /// Keyed with the default ordinal, case-sensitive comparer, so a path must match a handler
        /// name's case exactly.
        /// </summary>
        private readonly Dictionary<string, IRequestHandler> _requestHandlers;

        public RequestDispatcher()
        {
            _requestHandlers = new Dictionary<string, IRequestHandler>();
        }

        public void AddRequestHandler(IRequestHandler httpRequestHandler)
        {
            string requestHandlerName = httpRequestHandler?.Name();

            if (string.IsNullOrEmpty(requestHandlerName))
                throw new ArgumentException("Request handler name cannot be empty");

            // Adding the same name twice replaces the earlier handler instead of throwing.
            if (_requestHandlers.ContainsKey(requestHandlerName))
                _requestHandlers[requestHandlerName] = httpRequestHandler;
            else
                _requestHandlers.Add(requestHandlerName, httpRequestHandler);

            Log.Information<RequestDispatcher>($"Request handler - {requestHandlerName} added");
        }

        public void DispatchRequest(IHttpListenerContext listenerContext)
        {
            IRequestHandler handler;
            var route = listenerContext.Request;

            // For example, "/ConsentWindow.png/" becomes "ConsentWindow.png", and a nested path
            // "/a/b/" collapses to "ab".
            string siteAddress = route.Url.AbsolutePath.Replace("/", "");
            // An unknown path leaves handler null, so a non-OPTIONS request to it ends in the
            // catch with status 500.
            handler = _requestHandlers.ContainsKey(siteAddress) ? _requestHandlers[siteAddress] : null;

            InvokeHandler(handler, listenerContext);
        }

        private void InvokeHandler(IRequestHandler handler, IHttpListenerContext context)
        {
            Task.Run(() =>
            {
                try
                {
                    // The method match is case-sensitive. The preflight reply echoes the caller's
                    // origin and allows credentials and the token header.
                    if (string.Equals(context.Request.HttpMethod, "OPTIONS"))
                    {
                        var origin = UriHelper.GetOrigin(context.Request.Headers);
                        context.Response.AddHeader("Access-Control-Allow-Origin", origin);
                        context.Response.AppendHeader("Access-Control-Allow-Credentials", bool.TrueString.ToLower());
                        context.Response.AppendHeader("Access-Control-Allow-Headers", "uipathToken");
                        context.Response.AppendHeader("Access-Control-Expose-Headers", "uipathToken");
                    }
                    else
                    {
                        Log.Information<RequestDispatcher>("Invoking request handler - " + handler.Name());
                        handler.Handle(context);
                    }
                }
                #pragma warning disable 168
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    Log.Error<RequestDispatcher>(ex,"Method:" + MethodBase.GetCurrentMethod().Name);
                }
                #pragma warning restore 168
                finally
                {
                    // Runs on every path, so the stream and response are finished even when the
                    // handler threw.
                    context.Response.OutputStream.Close();
                    context.Response.Close();

                    Log.Information<RequestDispatcher>($"{handler.Name()} request completed with http status {context.Response.StatusCode}");
                }
            });
        }
    }
}
