/*
 * AutoMapper profile for test step logs, mapping commands, DTOs and entities by matching member
 * names.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TestStepLogProfile : Profile
{
    public TestStepLogProfile()
    {
        this.CreateMap<CreateTestStepLog, TestStepLogEntity>();
        this.CreateMap<CreateTestStepLog, UpdateTestStepLog>();
        this.CreateMap<UpdateTestStepLog, TestStepLogEntity>();
        this.CreateMap<TestStepLogDto, CreateTestStepLog>();
        // The step's Id goes into TestStepId and the destination Id is ignored, so a new log never
        // reuses the step's id as its own.
        this.CreateMap<TestStepDto, CreateTestStepLog>().ForMember(dest => dest.TestStepId, opt => opt.MapFrom(src => src.Id)).ForMember(dest => dest.Id, opt => opt.Ignore());
        this.CreateMap<TestStepLogDto, UpdateTestStepLog>();
        this.CreateMap<TestStepLogEntity, TestStepLogDto>();
        this.CreateMap<TestStepLogDto, TestStepLogEntity>();
    }
}
