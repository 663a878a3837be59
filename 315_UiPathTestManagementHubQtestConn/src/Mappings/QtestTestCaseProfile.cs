/*
 * Maps the test case create command to its entity and the entity to its DTO by name, and turns
 * test case update events into automation-detail updates.
 */
using AutoMapper;
using UiPath.TestManagementHub.Qtest.Connector.Domain;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestTestCaseProfile : Profile
{
    public QtestTestCaseProfile()
    {
        CreateMap<CreateQtestTestCase, QtestTestCaseEntity>();
        CreateMap<QtestTestCaseEntity, QtestTestCaseDto>();

        // The event's Id is the test-management test case id, so it is placed in TmTestCaseId;
        // other members match by name.
        CreateMap<TestCaseUpdated, UpdateAutomationDetails>()
            .ForMember(dst => dst.TmTestCaseId, opts => opts.MapFrom(src => src.Id));
    }
}
