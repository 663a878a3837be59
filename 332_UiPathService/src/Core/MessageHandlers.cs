using System;
using Microsoft.Extensions.Hosting;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Service.Core
{
    public class MessageHandlerAttribute : Attribute { }

    /// <summary>
    /// Base class for message handlers that intercept message within the <ref name="IMessageDispatcher"/> process
    /// <seealso cref="IMessageDispatcher"/>
    /// </summary>
    public abstract class MessageHandler : IHostedService
    {
        protected IMessageDispatcher _dispatcher;

        public MessageHandler(IMessageDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Registration happens when the host starts the service. StopAsync never unregisters the
        /// handler.
        /// </summary>
        public virtual async Task StartAsync(CancellationToken cancellationToken)
        {
            _dispatcher.RegisterHandler(this);
        }

        public virtual Task StopAsync(CancellationToken cancellationToken)
        {
            return Task.CompletedTask ;
        }
    }
}
