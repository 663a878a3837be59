/*
 * Registers AutoMapper maps for test result overrides: from request DTOs to create and update
 * commands, from those commands to TestCaseLogResultOverrideEntity, and from the entity to its
 * DTO, all by matching member names.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class OverrideTestResultsProfile : Profile
{
    public OverrideTestResultsProfile()
    {
        CreateMap<CreateTestResultOverrideRequest, CreateTestResultOverride>();
        CreateMap<UpdateTestResultOverrideRequest, UpdateTestResultOverride>();   
        // An update request can also be reshaped into a create request.
        CreateMap<UpdateTestResultOverrideRequest, CreateTestResultOverrideRequest>();   
        CreateMap<TestCaseLogResultOverrideEntity, TestCaseLogResultOverrideDto>();

        CreateMap<CreateTestResultOverride, TestCaseLogResultOverrideEntity>();
        CreateMap<UpdateTestResultOverride, TestCaseLogResultOverrideEntity>();
    }
}
