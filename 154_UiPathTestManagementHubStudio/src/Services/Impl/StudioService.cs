/*
 * Serves Studio calls by translating each Studio command through IMapper, passing it to a backend
 * service reached through an IServiceProxy, and mapping the reply back to a Studio DTO. The
 * service is taken from each proxy's Service property at the moment of each call. Creating a test
 * set execution is the one path with two backend calls: the execution is created first, and then a
 * reporting result is written. The result needs the new execution's id, so the order cannot be
 * swapped. Every attachment upload passes AttachmentSource.Studio to mark where it came from.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.Studio.Abstractions.Commands;
using UiPath.TestManagementHub.Studio.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Studio.Services.Impl
{
    public class StudioService: IStudioService
    {
        private readonly IServiceProxy<IResultWriter> _resultWriter;
        private readonly IServiceProxy<ITestCaseQueryService> _testCaseQueryService;
        private readonly IServiceProxy<ITestExecutionService> _testExecutionService;
        private readonly IServiceProxy<ITestCaseLogService> _testCaseLogService;
        private readonly IServiceProxy<ITestCaseLogAssertionService> _testCaseLogAssertionService;
        private readonly IServiceProxy<IRobotLogsService> _robotLogsService;
        private readonly IServiceProxy<ITestExecutionAttachmentFacade> _testExecutionAttachmentFacade;
        private readonly IServiceProxy<ITestCaseLogAttachmentFacade> _testCaseLogAttachmentFacade;
        private readonly IMapper _mapper;

        public StudioService(IServiceProxy<IResultWriter> resultWriter,
            IServiceProxy<ITestCaseQueryService> testCaseQueryService,
            IServiceProxy<ITestExecutionService> testExecutionService,
            IServiceProxy<ITestCaseLogService> testCaseLogService,
            IServiceProxy<ITestCaseLogAssertionService> testCaseLogAssertionService,
            IServiceProxy<IRobotLogsService> robotLogsService,
            IServiceProxy<ITestExecutionAttachmentFacade> testExecutionAttachmentFacade,
            IServiceProxy<ITestCaseLogAttachmentFacade> testCaseLogAttachmentFacade,
            IMapper mapper)
        {
            _resultWriter = resultWriter;
            _testCaseQueryService = testCaseQueryService;
            _testExecutionService = testExecutionService;
            _testCaseLogService = testCaseLogService;
            _testCaseLogAssertionService = testCaseLogAssertionService;
            _robotLogsService = robotLogsService;
            _testExecutionAttachmentFacade = testExecutionAttachmentFacade;
            _testCaseLogAttachmentFacade = testCaseLogAttachmentFacade;
            _mapper = mapper;
        }

        /// <summary>
        /// Passes the automation ids straight to the query service and converts the returned test
        /// cases with the TestCaseDto-to-StudioTestCaseDto map.
        /// </summary>
        public async Task<IEnumerable<StudioTestCaseDto>> GetByAutomationIdsAsync(IList<Guid> automationIds)
        {
            var resp = await _testCaseQueryService.Service.GetByAutomationIdsAsync(automationIds);
            return _mapper.Map<IEnumerable<StudioTestCaseDto>>(resp);
        }

        public async Task<TestSetExecutionDto> CreateTestSetExecutionAsync(CreateTestSetExecution command)
        {
            // The execution has to exist before the result is built, because its server-assigned
            // Id becomes the result's TestExecutionId.
            var resp = await _testExecutionService.Service.CreateFromStudioAsync(_mapper.Map<CreateTestExecutionFromStudio>(command));
            var createExecutionResult = GetCreateExecutionResult(command, resp.Id);
            // If this write throws, the exception propagates and the caller gets no DTO, even
            // though the execution above has already been created.
            await _resultWriter.Service.CreateExecutionResultAsync(createExecutionResult);

            return _mapper.Map<TestSetExecutionDto>(resp);
        }

        public async Task<TestCaseExecutionDto> CreateTestCaseExecutionAsync(CreateTestCaseExecution command)
        {
            // Test case executions are stored as test case logs, and the profile renames
            // PackageIdentifier and TestCaseName on the way.
            var resp = await _testCaseLogService.Service.CreateFromStudioAsync(_mapper.Map<CreateTestCaseLogFromStudio>(command));
            return _mapper.Map<TestCaseExecutionDto>(resp);
        }

        public async Task CreateAssertionsAsync(CreateTestCaseExecutionAssertions command)
        {
            // The whole assertion set goes to the backend in one bulk call, and nothing is
            // returned to the caller.
            await _testCaseLogAssertionService.Service.BulkCreateAsync(_mapper.Map<CreateTestCaseLogAssertions>(command));
        }

        public async Task CreateRobotLogsAsync(CreateRobotLogs createRobotLogs)
        {
            // Converts the batch with the item-level robot log map for each entry before the
            // single bulk call.
            var command = _mapper.Map<CreateRobotLogsFromStudio>(createRobotLogs);
            await _robotLogsService.Service.BulkCreateAsync(command);
        }

        public async Task<TestSetExecutionAttachmentDto> CreateTestSetExecutionAttachmentAsync(CreateTestSetExecutionAttachment command)
        {
            // The mapped command and the Studio source tag go together to the attachment facade,
            // and the stored attachment is mapped back to the Studio DTO.
            var resp = await _testExecutionAttachmentFacade.Service.CreateAsync(_mapper.Map<CreateTestExecutionAttachment>(command), AttachmentSource.Studio);
            return _mapper.Map<TestSetExecutionAttachmentDto>(resp);
        }

        public async Task<TestCaseExecutionAttachmentDto> CreateTestCaseExecutionAttachmentAsync(CreateTestCaseExecutionAttachment command)
        {
            var resp = await _testCaseLogAttachmentFacade.Service.CreateAsync(_mapper.Map<CreateTestCaseLogAttachment>(command), AttachmentSource.Studio);
            return _mapper.Map<TestCaseExecutionAttachmentDto>(resp);
        }

        public async Task<TestCaseExecutionAssertionDto> AssertionWithAttachmentAsync(CreateTestCaseExecutionAssertionWithAttachment command)
        {
            // Creates the assertion and uploads its attachment in one call, returning the created
            // assertion as a Studio DTO.
            var resp = await _testCaseLogAssertionService.Service.UploadAsync(_mapper.Map<CreateTestCaseLogAssertionWithAttachment>(command), AttachmentSource.Studio);
            return _mapper.Map<TestCaseExecutionAssertionDto>(resp);
        }

        /// <summary>
        /// Builds the reporting record from the Studio command plus the id of the execution just
        /// created.
        /// </summary>
        private CreateExecutionResult GetCreateExecutionResult(CreateTestSetExecution command, System.Guid testExecutionId)
        {
            var createExecutionResult = new CreateExecutionResult();
            createExecutionResult.CorrelationId = command.CorrelationId;
            createExecutionResult.TestExecutionId = testExecutionId;
            createExecutionResult.ProjectId = command.ProjectId;
            // Reads ExecutionResult without a null check, so a command with no ExecutionResult
            // throws a NullReferenceException here. The request validator rejects a blank
            // ExecutionResult.
            createExecutionResult.Passed = command.ExecutionResult.Passed;
            createExecutionResult.Failed = command.ExecutionResult.Failed;
            createExecutionResult.ExecutionStart = command.ExecutionStart;
            createExecutionResult.ExecutionFinished = command.ExecutionFinished;
            // The reporting date is the start time. An execution that starts late on one day and
            // finishes the next day is therefore reported under the start day.
            createExecutionResult.ReportingDate = command.ExecutionStart;
            return createExecutionResult;
        }
    }
}
