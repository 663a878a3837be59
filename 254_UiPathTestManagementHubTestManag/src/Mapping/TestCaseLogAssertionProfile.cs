/*
 * Maps test case log assertions from create command to entity and from entity to DTO.
 */
using AutoMapper;
using UiPath.TestManagementHub.Attachment.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping
{
    public class TestCaseLogAssertionProfile : Profile
    {
        public TestCaseLogAssertionProfile()
        {
            CreateMap<CreateTestCaseLogAssertion, TestCaseLogAssertionEntity>();
            CreateMap<TestCaseLogAssertionEntity, TestCaseLogAssertionDto>();
            // Turns an assertion command that carries an attachment into the Attachment module's
            // CreateAssertionAttachment command.
            CreateMap<CreateTestCaseLogAssertionWithAttachment, CreateAssertionAttachment>();
        }
    }
}
