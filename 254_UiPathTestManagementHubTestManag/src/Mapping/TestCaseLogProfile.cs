/*
 * AutoMapper profile that defines how test case log data converts between persistence entities,
 * DTOs, request models, commands and events. Requests become commands, and commands become
 * entities or events. Entities and DTOs become the various response and export DTOs. Members with
 * the same name are copied by convention, and only the exceptions are configured here.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TestCaseLogProfile : Profile
{
    public TestCaseLogProfile()
    {
        CreateMap<TestCaseLogEntity, TestCaseLogDto>();

        CreateMap<TestCaseLogEntity, TestCaseLogWithTestExecutionDto>();

        // The whole TestCase navigation is mapped, so the result only has test case details if the
        // entity was loaded with that navigation filled in.
        CreateMap<TestCaseLogEntity, TestCaseLogWithTestCaseDto>()
            .ForMember(dest => dest.TestCase, opt => opt.MapFrom(src => src.TestCase));

        // Flattens related names into single fields; for example, TestCase.Name "Login" ends up as
        // TestCaseName "Login".
        CreateMap<TestCaseLogEntity, TestCaseLogWithTestCaseExportDto>()
            .ForMember(dest => dest.TestCaseName, opt => opt.MapFrom(src => src.TestCase.Name))
            .ForMember(dest => dest.TestCaseObjKey, opt => opt.MapFrom(src => src.TestCase.ObjKey))
            .ForMember(dest => dest.TestExecutionName, opt => opt.MapFrom(src => src.TestExecution.Name));

        CreateMap<TestCaseLogDto, TestCaseLogWithTestCaseDto>();

        CreateMap<TestCaseLogEntity, TestCaseLogCreated>();

        CreateMap<CreateTestCaseLog, TestCaseLogEntity>();

        CreateMap<CreateTestCaseLogRequest, CreateTestCaseLog>();
        CreateMap<CreateTestCaseLog, TestCaseLogCreated>();

        CreateMap<StartTestCaseExecution, TestCaseExecutionStarted>();
        // Every member is ignored, so mapping this command onto an existing entity copies nothing
        // and leaves the entity as it was.
        CreateMap<StartTestCaseExecution, TestCaseLogEntity>()
            .ForAllMembers(opt => opt.Ignore());
        CreateMap<StartTestCaseExecutionRequest, StartTestCaseExecution>();

        CreateMap<FinishTestCaseExecution, TestCaseExecutionFinished>();
        CreateMap<FinishTestCaseExecutionRequest, FinishTestCaseExecution>();

        // The command carries Result, but the entity stores it as OriginalResult; all other
        // same-named members are still copied by convention.
        CreateMap<FinishTestCaseExecution, TestCaseLogEntity>()
            .ForMember(dest => dest.OriginalResult, opt => opt.MapFrom(src => src.Result));

        CreateMap<TestCaseLogEntity, TestCaseResultDto>();

        CreateMap<TestCaseLogDto, TestCaseResultDto>();

        CreateMap<CreateTestCaseLogFromImport, TestCaseLogEntity>()
            .ForMember(dest => dest.OriginalResult, opt => opt.MapFrom(src => src.Result));

        CreateMap<CreateTestCaseLogFromImport, TestCaseLogCreated>();

        CreateMap<CreateTestCaseLogFromStudio, TestCaseLogEntity>()
            .ForMember(dest => dest.OriginalResult, opt => opt.MapFrom(src => src.Result));

        // The link keys are ignored, so mapping an update onto a stored entity cannot move the log
        // to another test case, execution or variation.
        CreateMap<UpdateTestCaseLogFromImport, TestCaseLogEntity>()
            .ForMember(dest => dest.OriginalResult, opt => opt.MapFrom(src => src.Result))
            .ForMember(dest => dest.TestCaseId, opt => opt.Ignore())
            .ForMember(dest => dest.TestExecutionId, opt => opt.Ignore())
            .ForMember(dest => dest.VariationId, opt => opt.Ignore());

        CreateMap<TestCaseLogEntity, TestCaseLogUpdated>();

        CreateMap<UnlinkTestCaseLogFromDefect, TestCaseLogFromDefectUnlinked>();
        // As with the start command, every member is ignored, so this map changes no entity
        // fields.
        CreateMap<UnlinkTestCaseLogFromDefect, TestCaseLogEntity>()
            .ForAllMembers(opt => opt.Ignore());
        CreateMap<UnlinkTestCaseLogFromDefectRequest, UnlinkTestCaseLogFromDefect>();

        CreateMap<UnlinkTestCaseLogFromDeletedDefect, TestCaseLogEntity>()
            .ForAllMembers(opt => opt.Ignore());
        CreateMap<UnlinkTestCaseLogFromDeletedDefect, TestCaseLogFromDefectUnlinked>();

        CreateMap<SetTestCaseLogFromDefect, TestCaseLogEntity>()
            .ForAllMembers(opt => opt.Ignore());
        CreateMap<SetTestCaseLogFromDefect, TestCaseLogFromDefectUnlinked>();

        // Turns a create-from-import command into an update command by copying matching member
        // names.
        CreateMap<CreateTestCaseLogFromImport, UpdateTestCaseLogFromImport>();

        CreateMap<CreateTestCaseLogFromProjectImport, TestCaseLogEntity>()
            .ForMember(dest => dest.OriginalResult, opt => opt.MapFrom(src => src.Result));

        // Ignores the same three link keys as the import update, so marking sync completion leaves
        // the log's associations unchanged.
        CreateMap<MarkTestCaseLogAsSyncCompleted, TestCaseLogEntity>()
            .ForMember(dest => dest.TestCaseId, opt => opt.Ignore())
            .ForMember(dest => dest.TestExecutionId, opt => opt.Ignore())
            .ForMember(dest => dest.VariationId, opt => opt.Ignore());

        CreateMap<CreateTestCaseLogAttachment, CreateAttachment>();
        CreateMap<TestManagementHub.Attachment.Abstractions.DTOs.AttachmentDto, TestCaseLogAttachmentDto>();

        CreateMap<ReExecuteTestCaseLogRequest, StartTestCaseReExecution>();

        CreateMap<TestCaseLogEntity, TestCaseLogByTestCaseLabelDto>();

        CreateMap<TestCaseLogDto, TestCaseLogWithAssertionsDto>();

        // There is no OriginalResult override here, so Result only reaches an entity member that
        // is also named Result.
        CreateMap<UpdateTestCaseLogResult, TestCaseLogEntity>();
    }
}
