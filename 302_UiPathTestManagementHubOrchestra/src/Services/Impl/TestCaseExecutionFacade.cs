/*
 * Keeps local test case execution records in step with executions read from Orchestrator. Whenever
 * a record is created or actually changed, it sends a create or update test case log command over
 * the simple service bus, carrying the current operation context. Each method writes through
 * ITestCaseExecutionService first and sends the message only after that call returns, so a failed
 * write sends nothing. The boolean methods report whether a message-worthy change happened.
 * SetTestCaseLogFromImportCommandProperties copies Orchestrator-only details, such as arguments
 * and robot and host names, onto either kind of command whenever an Orchestrator DTO is at hand.
 */
using AutoMapper;
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Extensions;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.Common.Database;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl
{
    public class TestCaseExecutionFacade : ITestCaseExecutionFacade
    {
        private readonly ITestCaseExecutionService _testCaseExecutionService;
        private readonly IMapper _mapper;
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IOperationContextAccessor _operationContextAccessor;

        public TestCaseExecutionFacade(
            ITestCaseExecutionService testCaseExecutionService,
            IMapper mapper,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor operationContextAccessor)
        {
            _testCaseExecutionService = testCaseExecutionService;
            _mapper = mapper;
            _simpleServiceBus = simpleServiceBus;
            _operationContextAccessor = operationContextAccessor;
        }

        /// <summary>
        /// Matches the Orchestrator execution to a local record by JobKey. Returns true when a
        /// record was created or an update was applied. Returns false when HasChanged finds no
        /// difference or the service applies no update, and in those cases no message is sent.
        /// </summary>
        public async Task<bool> CreateOrUpdateTestCaseExecutionAsync(OrchestratorTestCaseExecutionDto orchestratorTestCaseExecution, Guid testCaseId, Guid testExecutionId, Guid testSetExecutionId, Guid projectId)
        {
            var testCaseExecutionFromDb =
                await _testCaseExecutionService.GetByJobKeyAsync(orchestratorTestCaseExecution.JobKey);

            // The result is computed once and used by both the create message and the update
            // message.
            var result = orchestratorTestCaseExecution.Status.ToResult();

            if (testCaseExecutionFromDb is null)
            {
                // TestSetExecutionId is set after mapping because it comes from the caller, not
                // from the Orchestrator DTO.
                var createTestCaseExecution = _mapper.Map<CreateTestCaseExecution>(orchestratorTestCaseExecution);
                createTestCaseExecution.TestSetExecutionId = testSetExecutionId;
                await _testCaseExecutionService.CreateTestCaseExecutionAsync(createTestCaseExecution);

                var createTestCaseLog = new CreateTestCaseLogFromImport
                {
                    TestCaseId = testCaseId,
                    AutomationId = orchestratorTestCaseExecution.TestCase.Definition.UniqueId,
                    TestExecutionId = testExecutionId,
                    VariationId = orchestratorTestCaseExecution.DataVariationIdentifier,
                    TestCaseVersion = orchestratorTestCaseExecution.VersionNumber,
                    ExecutionStart = orchestratorTestCaseExecution.StartTime,
                    ExecutionEnd = orchestratorTestCaseExecution.EndTime,
                    Result = result,
                    ExecutionType = ExecutionType.Automated,
                    ProjectId = projectId,
                    ExecutionOrder = orchestratorTestCaseExecution.ExecutionOrder
                }.UseCommandContext(_operationContextAccessor);

                // Adds arguments, info, machine, robot and package details, and sets
                // ExecutionOrder again from the same DTO.
                SetTestCaseLogFromImportCommandProperties(createTestCaseLog, orchestratorTestCaseExecution);

                await _simpleServiceBus.Send(createTestCaseLog);

                return true;
            }

            // An existing record is rewritten only when HasChanged reports a difference, so
            // unchanged executions cause neither a database write nor a message.
            if (testCaseExecutionFromDb.HasChanged(orchestratorTestCaseExecution))
            {
                var updateTestCaseExecution = _mapper.Map<UpdateTestCaseExecution>(orchestratorTestCaseExecution);
                updateTestCaseExecution.Id = testCaseExecutionFromDb.Id;

                // Only the boolean from the service is used, and when it is false no message goes
                // out.
                var (_, updated) =
                    await _testCaseExecutionService.TryUpdateTestCaseExecutionAsync(updateTestCaseExecution);

                if (updated)
                {
                    var updateTestCaseLog = new UpdateTestCaseLogFromImport
                    {
                        TestCaseId = testCaseId,
                        AutomationId = orchestratorTestCaseExecution.TestCase.Definition.UniqueId,
                        TestExecutionId = testExecutionId,
                        VariationId = orchestratorTestCaseExecution.DataVariationIdentifier,
                        TestCaseVersion = orchestratorTestCaseExecution.VersionNumber,
                        ExecutionStart = orchestratorTestCaseExecution.StartTime,
                        ExecutionEnd = orchestratorTestCaseExecution.EndTime,
                        Result = result
                    }.UseCommandContext(_operationContextAccessor);

                    SetTestCaseLogFromImportCommandProperties(updateTestCaseLog, orchestratorTestCaseExecution);

                    await _simpleServiceBus.Send(updateTestCaseLog);
                }

                return updated;
            }

            return false;
        }

        /// <summary>
        /// Looks up an existing record by unique id, test set execution and data variation rather
        /// than by JobKey. A request with a new JobKey but the same three values therefore reuses
        /// that record instead of creating another.
        /// </summary>
        public async Task<TestCaseExecutionDto> CreateTestCaseExecutionIfNotExistsAsync(CreateTestCaseExecution createTestCaseExecution, Guid testCaseId, Guid testExecutionId, Guid testSetExecutionId, Guid projectId)
        {
            var testCaseExecutionFromDb = await _testCaseExecutionService.GetByUniqueIdTestSetExecutionIdVariationId(
                createTestCaseExecution.UniqueId, testSetExecutionId, createTestCaseExecution.DataVariationIdentifier);

            if (testCaseExecutionFromDb != null)
            {
                // The `is true` test treats null as incomplete, so only a record whose
                // synchronization is complete gets the new JobKey and TestCaseExecutionId. The DTO
                // returned below is the one read before this update.
                if (testCaseExecutionFromDb.SynchronizationComplete is true)
                {
                    await _testCaseExecutionService.UpdateTestCaseExecutionAsync(testCaseExecutionFromDb.Id, createTestCaseExecution.JobKey, createTestCaseExecution.TestCaseExecutionId);
                }

                return testCaseExecutionFromDb;
            }

            // Another writer may insert the same record between the lookup above and this create;
            // the catch below handles that case.
            try
            {
                var ret = await _testCaseExecutionService.CreateTestCaseExecutionAsync(createTestCaseExecution);

                // This message is built only from the create command, so arguments, info, robot
                // and host details are not set on it.
                var mc = new CreateTestCaseLogFromImport
                {
                    TestCaseId = testCaseId,
                    AutomationId = createTestCaseExecution.UniqueId,
                    TestExecutionId = testExecutionId,
                    VariationId = createTestCaseExecution.DataVariationIdentifier,
                    TestCaseVersion = createTestCaseExecution.VersionNumber,
                    ExecutionStart = createTestCaseExecution.StartTime,
                    ExecutionEnd = createTestCaseExecution.EndTime,
                    Result = createTestCaseExecution.Status.ToResult(),
                    ExecutionType = ExecutionType.Automated,
                    ProjectId = projectId,
                    ExecutionOrder = createTestCaseExecution.ExecutionOrder
                }.UseCommandContext(_operationContextAccessor);

                await _simpleServiceBus.Send(mc);

                return ret;
            }
            catch (Exception e) when (e.IsDuplicateKeyException())
            {
                return await _testCaseExecutionService.GetByJobKeyAsync(createTestCaseExecution.JobKey);
            }
        }

        /// <summary>
        /// Returns whether the service changed the status, and only then sends an update log.
        /// Variation and version are taken from the DTO the service returns.
        /// </summary>
        public async Task<bool> UpdateTestCaseExecutionStatusAsync(UpdateTestCaseExecutionStatus updateTestCaseExecutionStatus, Guid testCaseId, Guid testExecutionId, OrchestratorTestCaseExecutionDto orchestratorTestCaseExecutionFromApi = null)
        {
            var (dto, statusChanged) =
                await _testCaseExecutionService.TryUpdateTestCaseExecutionStatusAsync(updateTestCaseExecutionStatus);

            if (statusChanged)
            {
                var updateTestCaseLog = new UpdateTestCaseLogFromImport
                {
                    TestCaseId = testCaseId,
                    AutomationId = updateTestCaseExecutionStatus.UniqueId,
                    TestExecutionId = testExecutionId,
                    VariationId = dto.DataVariationIdentifier,
                    TestCaseVersion = dto.VersionNumber,
                    ExecutionStart = updateTestCaseExecutionStatus.StartTime,
                    ExecutionEnd = updateTestCaseExecutionStatus.EndTime,
                    Result = updateTestCaseExecutionStatus.Status.ToResult(),
                    ExecutionOrder = updateTestCaseExecutionStatus.ExecutionOrder
                }.UseCommandContext(_operationContextAccessor);

                // The Orchestrator DTO is optional. Without it the message has no arguments or
                // robot and host details; when it is given, its ExecutionOrder replaces the one
                // from the status command.
                if (orchestratorTestCaseExecutionFromApi != null)
                {
                    SetTestCaseLogFromImportCommandProperties(updateTestCaseLog, orchestratorTestCaseExecutionFromApi);
                }

                await _simpleServiceBus.Send(updateTestCaseLog);
            }

            return statusChanged;
        }

        /// <summary>
        /// Accepts the shared base command type, so create and update commands use one copy
        /// routine. It dereferences TestCase.Definition, so the DTO must carry a test case
        /// definition.
        /// </summary>
        private static void SetTestCaseLogFromImportCommandProperties(CreateOrUpdateTestCaseLogFromImport cmd,
            OrchestratorTestCaseExecutionDto orchestratorTestCaseExecution)
        {
            cmd.InputArguments = orchestratorTestCaseExecution.InputArguments;
            cmd.OutputArguments = orchestratorTestCaseExecution.OutputArguments;
            cmd.Info = orchestratorTestCaseExecution.Info;
            cmd.HostMachineName = orchestratorTestCaseExecution.HostMachineName;
            cmd.RobotName = orchestratorTestCaseExecution.RobotName;
            cmd.AutomationProjectName = orchestratorTestCaseExecution.TestCase.Definition.PackageIdentifier;
            cmd.AutomationTestCaseName = orchestratorTestCaseExecution.TestCase.Definition.Name;
            cmd.ExecutionOrder = orchestratorTestCaseExecution.ExecutionOrder;
        }
    }
}
