/*
 * Registers the AutoMapper conversions that carry Studio requests and commands into TestManagement
 * commands, and TestManagement results back into Studio DTOs. Most pairs rely on AutoMapper
 * matching properties by name. Requests become Studio commands, and Studio commands become the
 * "FromStudio" or log commands that StudioService sends to the backend services.
 */
using AutoMapper;
using UiPath.TestManagementHub.Studio.Abstractions.Commands;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Studio.Mapping
{
    public class StudioProfile: Profile
    {
        public StudioProfile()
        {
            CreateMap<TestSetExecutionRequest, CreateTestSetExecution>();
            CreateMap<CreateTestSetExecution, CreateTestExecutionFromStudio>();
            CreateMap<CreateTestSetExecutionAttachment, CreateTestExecutionAttachment>();
            CreateMap<TestExecutionAttachmentDto, TestSetExecutionAttachmentDto>();

            CreateMap<TestExecutionDto, TestSetExecutionDto>();


            CreateMap<TestCaseExecutionRequest, CreateTestCaseExecution>();
            // The Studio command and the log command name these values differently, so without
            // these ForMember calls AutomationProjectName and AutomationTestCaseName would not be
            // filled from PackageIdentifier and TestCaseName.
            CreateMap<CreateTestCaseExecution, CreateTestCaseLogFromStudio>()
                .ForMember(x => x.AutomationProjectName, opt => opt.MapFrom(x => x.PackageIdentifier))
                .ForMember(x => x.AutomationTestCaseName, opt => opt.MapFrom(x => x.TestCaseName));
            CreateMap<CreateTestCaseExecutionAttachment, CreateTestCaseLogAttachment>();
            CreateMap<TestCaseLogAttachmentDto, TestCaseExecutionAttachmentDto>();
            CreateMap<TestCaseLogDto, TestCaseExecutionDto>();

            CreateMap<TestCaseExecutionAssertionRequest, CreateTestCaseExecutionAssertion>();
            CreateMap<TestCaseExecutionAssertionWithAttachmentRequest, CreateTestCaseExecutionAssertionWithAttachment>();
            // The target is written with its namespace so that it resolves to the TestManagement
            // command type.
            CreateMap<CreateTestCaseExecutionAssertions, TestManagement.Abstractions.Commands.CreateTestCaseLogAssertions>();
            CreateMap<CreateTestCaseExecutionAssertion, CreateTestCaseLogAssertion>();
            CreateMap<TestCaseLogAssertionDto, TestCaseExecutionAssertionDto>();
            CreateMap<CreateTestCaseExecutionAssertionWithAttachment, CreateTestCaseLogAssertionWithAttachment>();

            CreateMap<TestManagement.Abstractions.DTOs.TestCaseDto, Abstractions.DTOs.StudioTestCaseDto>();

            CreateMap<CreateRobotLogsRequest, CreateRobotLog>();
            CreateMap<CreateRobotLogs, CreateRobotLogsFromStudio>();
            // Item-level map that AutoMapper can use for the entries inside the bulk
            // CreateRobotLogs conversion above.
            CreateMap<CreateRobotLog, CreateRobotLogFromStudio>();
        }
    }
}
