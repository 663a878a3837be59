/*
 * AutoMapper maps for tenant moves and their steps. Requests become commands, commands become
 * entities and entities become DTOs, with members matched by name unless a ForMember rule says
 * otherwise.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping
{
    public class TenantMoveProfile : Profile
    {
        public TenantMoveProfile()
        {
            CreateMap<TenantMoveEntity, TenantMoveDto>();
            CreateMap<StartTenantMove, TenantMoveEntity>();
            CreateMap<EndTenantMove, TenantMoveEntity>();
            CreateMap<StartTenantMoveRequest, StartTenantMove>();
            // The State is not copied but chosen from the request's IsSuccess flag: true gives
            // TenantMoveState.Succeeded and false gives TenantMoveState.Failed.
            CreateMap<EndTenantMoveRequest, EndTenantMove>()
                .ForMember(e => e.State, opt => opt.MapFrom(r => r.IsSuccess ? TenantMoveState.Succeeded : TenantMoveState.Failed));

            CreateMap<TenantMoveStepEntity, TenantMoveStepDto>();
            CreateMap<CreateTenantMoveStep, TenantMoveStepEntity>();
            CreateMap<UpdateTenantMoveStep, TenantMoveStepEntity>();
            CreateMap<CreateTenantMoveStepRequest, CreateTenantMoveStep>();
            CreateMap<UpdateTenantMoveStepRequest, UpdateTenantMoveStep>();
            // Lets a patch written against the step DTO be converted into a patch that targets the
            // step entity.
            CreateMap<JsonPatchDocument<TenantMoveStepDto>, JsonPatchDocument<TenantMoveStepEntity>>();
            // The patch document map above relies on this element map to convert each entry of its
            // Operations list.
            CreateMap<Operation<TenantMoveStepDto>, Operation<TenantMoveStepEntity>>();
        }
    }
}
