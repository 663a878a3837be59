/*
 * Runs attachment expiration cleanup when an EntityCleanupRequested message arrives on the service
 * bus. Only requests naming the expiration info entity are acted on, and each one resolves the
 * cleanup facade from a new dependency injection scope.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Attachment.Services.Impl;
using UiPath.TestManagementHub.Common.Interfaces;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;

namespace UiPath.TestManagementHub.Attachment.Handlers
{
    public class AttachmentExpirationHandler : BaseEventHandler, IHandle<EntityCleanupRequested>
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public AttachmentExpirationHandler(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory) : base(simpleServiceBus)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task Handle(EntityCleanupRequested message)
        {
            // Requests for any other entity name return at once without doing any work.
            if (message.EntityName != "AttachmentExpirationInfo")
            {
                return;
            }

            // The scope is disposed when Handle finishes, after the awaited cleanup, so scoped
            // services live for one message only.
            using var scope = _serviceScopeFactory.CreateScope();
            var cleanupFacade = scope.ServiceProvider.GetRequiredService<ICleanupFacade<AttachmentExpirationInfoCleanupFacade>>();
            await cleanupFacade.CleanupAsync();
        }
    }
}
