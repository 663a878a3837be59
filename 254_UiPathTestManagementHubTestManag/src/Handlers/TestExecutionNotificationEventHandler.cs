/*
 * Turns each TestExecutionUpdated event into a CreateTestExecutionNotification command with
 * AutoMapper and sends it on the service bus. It adds no checks or extra data.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.TestManagement.Handlers
{
    public class TestExecutionNotificationEventHandler : BaseEventHandler, IHandle<TestExecutionUpdated>
    {
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IMapper _mapper;

        public TestExecutionNotificationEventHandler(
            ISimpleServiceBus simpleServiceBus,
            IMapper mapper) : base(simpleServiceBus)
        {
            // Dependencies are stored as given, so a null mapper surfaces as an exception on the
            // first Handle call, not at construction.
            _simpleServiceBus = simpleServiceBus;
            _mapper = mapper;
        }

        public async Task Handle(TestExecutionUpdated message)
        {
            // All command fields come from the mapper's configuration for this pair of types;
            // nothing is set by hand afterwards.
            var command = _mapper.Map<CreateTestExecutionNotification>(message);

            await _simpleServiceBus.Send(command);
        }
    }
}
