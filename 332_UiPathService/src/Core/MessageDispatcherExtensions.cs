/*
 * Dispatches a message that carries a response and, once every matching handler's task has
 * completed, returns its Response as the handlers left it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Impl;

namespace UiPath.Service.Core
{
    public static class MessageDispatcherExtensions
    {

        public static async Task<TValue> GetResponse<TValue>(this IMessageDispatcher dispatcher, IResponseMessage<TValue> message,
        CancellationToken messageCt = default)
        {
            await dispatcher.DispatchMessage(message, messageCt);

            return message.Response;
        }
    }
}
