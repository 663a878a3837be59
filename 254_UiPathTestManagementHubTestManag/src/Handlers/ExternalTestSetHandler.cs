/*
 * Handles the creation of an external test set. The event is mapped into a CreateTestSet command
 * and passed to the test set service, which is resolved from a new dependency injection scope that
 * is disposed when the method returns.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Handlers
{
    public class ExternalTestSetHandler : BaseEventHandler, IHandle<ExternalTestSetCreated>
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IMapper _mapper;

        public ExternalTestSetHandler(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory, IMapper mapper)
            : base(simpleServiceBus)
        {
            // A missing scope factory or mapper throws ArgumentNullException at construction.
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(_serviceScopeFactory));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
        }

        public async Task Handle(ExternalTestSetCreated eventData)
        {
            using var scope = _serviceScopeFactory.CreateScope();

           // Mapping uses only the shared mapper, not anything resolved from the scope.
           var createTestSet = _mapper.Map<CreateTestSet>(eventData);
            // Test Set
            var testSetService = scope.ServiceProvider.GetService<ITestSetService>();
            await testSetService.CreateAsync(createTestSet);
        }
    }
}
