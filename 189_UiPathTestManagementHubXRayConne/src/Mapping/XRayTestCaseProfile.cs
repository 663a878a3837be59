/*
 * AutoMapper profile that turns a create command into an XRay test case entity and an entity into
 * its DTO, matching members by name.
 */
using AutoMapper;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.XRay.Connector.Mapping;

public class XRayTestCaseProfile : Profile
{
    public XRayTestCaseProfile()
    {
        CreateMap<CreateXRayTestCase, XRayTestCaseEntity>();
        CreateMap<XRayTestCaseEntity, XRayTestCaseDto>();
    }
}
