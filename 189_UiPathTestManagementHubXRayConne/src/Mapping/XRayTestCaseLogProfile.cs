/*
 * AutoMapper profile that turns test case log created and updated events into XRay log commands,
 * and those commands into log entities, matching all members by name.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.XRay.Connector.Mapping;

public class XRayTestCaseLogProfile : Profile
{
    public XRayTestCaseLogProfile()
    {
        CreateMap<TestCaseLogCreated, CreateXRayTestCaseLog>();
        CreateMap<CreateXRayTestCaseLog, XRayTestCaseLogEntity>();
        CreateMap<TestCaseLogUpdated, UpdateXRayTestCaseLog>();
        CreateMap<UpdateXRayTestCaseLog, XRayTestCaseLogEntity>();
    }
}
