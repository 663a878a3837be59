/*
 * Coordinates the lifecycle of test executions and their per-test-case logs: it creates them,
 * starts and finishes them, re-runs them, turns pending runs into automated runs and switches
 * enforced ordering on or off. Each public method loads the stored execution through the execution
 * service, checks its source, type, status and timestamps, and only then hands off to the
 * execution service, the test case log service or the service bus. Multi-step operations
 * (re-executions and pending-execution dispatch) open a DI scope and a RequiresNew unit of work,
 * and call CompleteAsync only after every step inside has succeeded. Enforced ordering is kept
 * consistent by clearing it whenever data-variation logs exist and by numbering logs 1..n when it
 * is first enabled.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    /// <summary>
    /// Stateless apart from its injected services, so one instance can serve many calls; every
    /// decision is made from the execution loaded inside each call.
    /// </summary>
    public class TestExecutionFacade : ITestExecutionFacade
    {
        private readonly ITestExecutionService _testExecutionService;
        private readonly Abstractions.ServiceInterfaces.ITestCaseLogService _testCaseLogService;
        private readonly ITestCaseService _testCaseService;
        private readonly IOperationContextAccessor _operationContextAccessor;
        /// <summary>
        /// Used to open short-lived scopes for services that are resolved per operation (the test
        /// set service and the unit of work provider) instead of being injected here.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly ISimpleServiceBus _simpleServiceBus;

        public TestExecutionFacade(
            ITestExecutionService testExecutionService,
            Abstractions.ServiceInterfaces.ITestCaseLogService testCaseLogService,
            ITestCaseService testCaseService,
            IServiceScopeFactory serviceScopeFactory,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor operationContextAccessor)
        {
            _testExecutionService = testExecutionService ?? throw new ArgumentNullException(nameof(testExecutionService));
            _testCaseLogService = testCaseLogService ?? throw new ArgumentNullException(nameof(testCaseLogService));
            _testCaseService = testCaseService ?? throw new ArgumentNullException(nameof(testCaseService));
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
            _simpleServiceBus = simpleServiceBus ?? throw new ArgumentNullException(nameof(simpleServiceBus));
            // Stored without a null check, unlike the other dependencies; it is only read when a
            // bus command is sent from ExecutePendingExecutionAsync.
            _operationContextAccessor = operationContextAccessor;
        }

        public async Task<TestExecutionDto> CreateTestExecutionAsync(CreateTestExecution createTestExecution)
        {
            // Test cases are fetched before the execution is created so each log can copy the
            // case's current Version and AutomationId; a log is built only for each dto this batch
            // call returns.
            var testCaseDtos = await _testCaseService.GetBatchAsync(createTestExecution.TestCaseIds.ToList());
            var executionDto = await _testExecutionService.CreateAsync(createTestExecution);

            // With no test cases returned, the execution is still created and returned, just
            // without logs.
            if (testCaseDtos.Any())
            {
                var commands = BuildCreateTestCaseLogCommands(testCaseDtos, executionDto, createTestExecution.CorrelationId);
                // The created logs returned by CreateAllAsync are not used here; callers read them
                // through the log service.
                await CreateAllAsync(commands);
            }

            return executionDto;
        }

        public async Task DeleteTestExecutionAsync(DeleteTestExecution deleteTestExecution)
        {
            await _testExecutionService.DeleteAsync(deleteTestExecution);
        }

        public async Task<TestExecutionDto> CreateTestExecutionFromImportAsync(CreateTestExecutionFromImport createTestExecutionFromImport)
        {
            return await _testExecutionService.CreateFromImportAsync(createTestExecutionFromImport);
        }

        public async Task<TestExecutionDto> UpdateTestExecutionFromImportAsync(UpdateTestExecutionFromImport updateTestExecutionFromImport)
        {
            return await _testExecutionService.UpdateFromImportAsync(updateTestExecutionFromImport);
        }

        /// <summary>
        /// Guards, in order: third-party executions are rejected unless AllowExternalEntity is set,
        /// the run must have been started, and a run that already has a finish time may be finished
        /// again only when its ExecutionType is Automated.
        /// </summary>
        public async Task FinishTestExecutionAsync(FinishTestExecution finishTestExecution)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(finishTestExecution.Id);
            
            if (!finishTestExecution.AllowExternalEntity && testExecution.Source == Source.ThirdParty)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestExecution_ExternalExecution_CannotFinish, 
                    ErrorCodes.InvalidOperation_TestExecution_External_CannotFinish, 
                    new KeyValuePair<string, object>("id", finishTestExecution.Id));    
            }
            
            if (!testExecution.ExecutionStart.HasValue)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_Operation_TestExecution_cannotFinishIfStarted, 
                    ErrorCodes.InvalidOperation_TestExecution_TestExecution_NotStarted, 
                    new KeyValuePair<string, object>("id", finishTestExecution.Id));
            }

            if (testExecution.ExecutionFinished.HasValue &&
                testExecution.ExecutionType != ExecutionType.Automated)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode
                        .TME_Validation_TestExecution_InvalidExecutionState, ErrorCodes.InvalidOperation_TestExecution_TestExecution_AlreadyStarted,
                    new KeyValuePair<string, object>("id", finishTestExecution.Id));
            }

            // Runs before FinishAsync so that, if any log carries a data variation, enforced
            // ordering is switched off on the execution before it is marked finished.
            if (testExecution.EnforceExecutionOrder)
            {
                await HandleOrderingForTestCaseLogsWithDataVariationAsync(testExecution.Id, finishTestExecution.CorrelationId);
            }

            await _testExecutionService.FinishAsync(finishTestExecution);
        }

        /// <summary>
        /// Unlike FinishTestExecutionAsync, no source or timestamp checks are made here; only the
        /// ordering clean-up precedes the service call.
        /// </summary>
        public async Task FinishTestReExecutionAsync(FinishTestReExecution finishTestReExecution)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(finishTestReExecution.Id);

            if (testExecution.EnforceExecutionOrder)
            {
                await HandleOrderingForTestCaseLogsWithDataVariationAsync(testExecution.Id, finishTestReExecution.CorrelationId);
            }

            await _testExecutionService.FinishReExecutionAsync(finishTestReExecution);
        }

        public async Task StartTestExecutionAsync(StartTestExecution startTestExecution)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(startTestExecution.Id);
            
            // Only ThirdParty sources are blocked here, whereas the test-case-level methods below
            // reject every source other than TestManager.
            if (!startTestExecution.AllowExternalEntity && testExecution.Source == Source.ThirdParty)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestExecution_ExternalExecution_CannotStart,
                    ErrorCodes.InvalidOperation_TestExecution_External_CannotStart, 
                    new KeyValuePair<string, object>("id", startTestExecution.Id));    
            }
            
            // A second start is refused, so ExecutionStart is set at most once through this path.
            if (testExecution.ExecutionStart.HasValue)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode
                        .TME_Validation_TestExecution_InvalidExecutionState, ErrorCodes.InvalidOperation_TestExecution_TestExecution_AlreadyStarted,
                    new KeyValuePair<string, object>("id", startTestExecution.Id));
            }

            await _testExecutionService.StartAsync(startTestExecution);
        }

        public async Task<TestCaseLogDto> StartTestCaseExecutionAsync(StartTestCaseExecution startTestCaseExecution)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(startTestCaseExecution.TestExecutionId);

            // Any source other than TestManager is refused unless the caller explicitly allows
            // external entities.
            if (!startTestCaseExecution.AllowExternalEntity && testExecution.Source != Source.TestManager)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestExecution_ExternalExecution_CannotStart,
                    ErrorCodes.InvalidOperation_TestExecution_External_CannotStart, 
                    new KeyValuePair<string, object>("id", startTestCaseExecution.TestExecutionId));    
            }
            
            // Starting the first test case implicitly starts its parent execution, copying the
            // correlation id and the external-entity flag so the inner start passes the same
            // checks.
            if (!testExecution.ExecutionStart.HasValue)
            {
                var startTestExecution = new StartTestExecution
                {
                    CorrelationId = startTestCaseExecution.CorrelationId,
                    Id = testExecution.Id, AllowExternalEntity = startTestCaseExecution.AllowExternalEntity
                };
                await _testExecutionService.StartAsync(startTestExecution);
            }

            // The log start happens after the parent start, so a log never begins under an
            // execution that has no ExecutionStart.
            return await _testCaseLogService.StartAsync(startTestCaseExecution);
        }

        public async Task<TestCaseLogDto> FinishTestCaseExecutionAsync(FinishTestCaseExecution finishTestCaseExecution)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(finishTestCaseExecution.TestExecutionId);

            if (!finishTestCaseExecution.AllowExternalEntity && testExecution.Source != Source.TestManager)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestExecution_ExternalExecution_CannotFinish,
                    ErrorCodes.InvalidOperation_TestExecution_External_CannotFinish, 
                    new KeyValuePair<string, object>("id", finishTestCaseExecution.TestExecutionId));    
            }
            
            return await _testCaseLogService.FinishAsync(finishTestCaseExecution);
        }

        /// <summary>
        /// Re-running a whole execution requires the requested ExecutionType to match the stored
        /// one and the stored Status to be final.
        /// </summary>
        public async Task<TestExecutionDto> TestReExecuteAsync(StartTestReExecution command)
        {
            var testExecutionDto = await _testExecutionService.GetByIdAsync(command.TestExecutionId);
            ValidateTestExectionType(testExecutionDto, command.ExecutionType);
            ValidateTestExectionStatus(testExecutionDto);

            return await HandleTestReExecuteAsync(command, testExecutionDto);
        }

        /// <summary>
        /// Adds one rule on top of TestReExecuteAsync: selected test cases cannot be re-run while
        /// EnforceExecutionOrder is on.
        /// </summary>
        public async Task<IEnumerable<TestCaseLogDto>> TestCaseReExecuteAsync(StartTestCaseReExecution command)
        {
            var testExecutionDto = await _testExecutionService.GetByIdAsync(command.TestExecutionId);
            ValidateTestExectionType(testExecutionDto, command.ExecutionType);
            ValidateTestExectionStatus(testExecutionDto);
            ValidateTestExecutionEnforceExecution(testExecutionDto);

            return await HandleTestCaseReExecuteAsync(command, testExecutionDto);
        }

        
        /// <summary>
        /// Turns a PendingAutomation execution into an automated run: it picks one automation
        /// project, removes that project's pending logs, sends a CreateAndExecuteTestSet command
        /// for its cases and marks the execution Automated, all in one unit of work.
        /// </summary>
        public async Task ExecutePendingExecutionAsync(ExecutePendingExecution command)
        {
            // Any non-Automated request returns silently without loading the execution.
            if (command.ExecutionType != ExecutionType.Automated)
                return;
            var testExecution = await _testExecutionService.GetByIdAsync(command.TestExecutionId);

            // After a successful run the type becomes Automated, so calling again for the same
            // execution fails here.
            if (testExecution.ExecutionType != ExecutionType.PendingAutomation)
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation,
                    string.Format(CultureInfo.InvariantCulture, ErrorCodes.InvalidOperation_TestExecutionAlreadyBeenExecuted, testExecution.ExecutionType));
            
            using var scope = _serviceScopeFactory.CreateScope();
            
            var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();
            // A null TestSetId is passed as the Guid default value rather than being rejected.
            var enableCoverage = await testSetService.IsCoverageEnabledForTestSetAsync(testExecution.TestSetId.GetValueOrDefault());
            
            // The list is materialised once because it is scanned again below to pick out the logs
            // to delete.
            var testCaseLogs = (await _testCaseLogService.GetTestCaseLogsForReOrdering(testExecution.Id)).ToList();
            
            ValidateTestCaseLogsForExecution(testCaseLogs.Select(x => x.Id));

            var allTestCases = await _testCaseService.GetBatchAsync(testCaseLogs.ConvertAll(x => x.TestCaseId));
            // Test cases without an AutomationId cannot be dispatched, and their logs are left
            // untouched.
            var runnableTestCases = allTestCases.Where(x => x.AutomationId.HasValue).ToList();

            if (!runnableTestCases.Any())
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_TestManagement_ExecutePendingTestExecutionWithNoAutomatedTestCases,
                    ErrorCodes.Validation_TestManagement_ExecutePendingTestExecutionWithNoAutomatedTestCases);
            }
            
            // Groups runnable cases by AutomationProjectName, largest group first, ties broken by
            // project name descending; e.g. groups A:3, B:3, C:1 order as B, A, C, so only B's
            // three cases are dispatched.
            var testCaseGroups = runnableTestCases
                .GroupBy(testCase => testCase.AutomationProjectName)
                .OrderByDescending(x => x.Count())
                .ThenByDescending(x => x.Key)
                .Select(x => x.ToList());

            
            var selectedTestCaseGroup = testCaseGroups.First();
            
            // Ids of the chosen project's test cases; only logs pointing at these cases are
            // deleted and replaced.
            var testCaseIdsToIgnore = selectedTestCaseGroup.Select(testcase => testcase.Id).ToList();
            
            // Sorted by test case Id so that it lines up position by position with the logs sorted
            // by TestCaseId below.
            var runnableTestCasesAutomationIds = selectedTestCaseGroup.OrderBy(x => x.Id)
                .Select(testcase => testcase.AutomationId.Value);

            // Same key order as the automation ids above; the Zip further down depends on both
            // sequences following ascending test case id.
            var testCaseLogsToDelete = testCaseLogs.Where(x => testCaseIdsToIgnore.Contains(x.TestCaseId)).OrderBy(y => y.TestCaseId).ToList();
            var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();

            // The delete, the bus send and the type update all happen before CompleteAsync, which
            // is reached only if every one of them succeeds.
            using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);
            await _testCaseLogService.BulkDeleteAsync(testCaseLogsToDelete.Select(x => x.Id));
            await _simpleServiceBus.Send(
                new CreateAndExecuteTestSet
                {
                    ExecutionId = testExecution.Id,
                    ProjectId = testExecution.ProjectId,
                    TestCases = runnableTestCasesAutomationIds.Zip(testCaseLogsToDelete).Select(x => new TestCaseExecutionInfoDto { UniqueId = x.First, ExecutionOrder = x.Item2.ExecutionOrder }),
                    TestSetName = string.Empty,
                    EnableCoverage = enableCoverage,
                    EnforceExecutionOrder = testExecution.EnforceExecutionOrder,
                }.UseCommandContext(_operationContextAccessor));

            // Marking the execution Automated is what blocks a later retry at the
            // PendingAutomation check above.
            await _testExecutionService.UpdateExecutionTypeAsync(new UpdateExecutionType
            {
                TestExecutionId = testExecution.Id,
                ExecutionType = ExecutionType.Automated
            });

            await unitOfWork.CompleteAsync();

        }
        /// <summary>
        /// Enabling runs validation and, if needed, assigns order numbers before the flag is saved;
        /// disabling skips both and only updates the flag.
        /// </summary>
        public async Task UpdateEnforceExecutionOrderAsync(UpdateEnforceExecutionOrder updateEnforceExecutionOrder)
        {
            var testExecution = await _testExecutionService.GetByIdAsync(updateEnforceExecutionOrder.TestExecutionId);

            if (updateEnforceExecutionOrder.EnforceExecutionOrder)
            {
                var testCaseLogs = await _testCaseLogService.GetAllByExecutionIdAsync(updateEnforceExecutionOrder.TestExecutionId);

                ValidateEnablingEnforcedOrderedExecution(testExecution, testCaseLogs);

                // Logs are numbered only when every ExecutionOrder is 0; if any log already has a
                // non-zero value, the existing values are kept as they are.
                if (testCaseLogs.All(tc => tc.ExecutionOrder == 0))
                {
                    InitializeOrderValue(testCaseLogs);
                    // Relies on testCaseLogs yielding the same objects that InitializeOrderValue
                    // just changed; e.g. three logs become {id1:1, id2:2, id3:3}.
                    var testCaseLogIdAndOrderMap = testCaseLogs.ToDictionary(a => a.Id, b => b.ExecutionOrder);
                    await _testCaseLogService.UpdateExecutionOrderAsync(updateEnforceExecutionOrder.TestExecutionId, testCaseLogIdAndOrderMap);
                }
            }

            await _testExecutionService.UpdateEnforceExecutionOrderAsync(updateEnforceExecutionOrder);
        }

        /// <summary>
        /// A deferred Select, so each command is built only as CreateAllAsync enumerates it;
        /// ExternalTestExecutionId is set to an empty string and the ExecutionType is copied from
        /// the execution.
        /// </summary>
        private static IEnumerable<CreateTestCaseLog> BuildCreateTestCaseLogCommands(
            IEnumerable<TestCaseDto> testCaseDtos,
            TestExecutionDto testExecution, Guid correlationId)
        {
            return testCaseDtos.Select(testCaseDto => new CreateTestCaseLog
            {
                CorrelationId = correlationId,
                TestCaseId = testCaseDto.Id,
                TestExecutionId = testExecution.Id,
                TestCaseVersion = testCaseDto.Version,
                RunId = testExecution.RunId,
                ExternalTestExecutionId = string.Empty,
                AutomationId = testCaseDto.AutomationId,
                ExecutionType = testExecution.ExecutionType
            });
        }

        /// <summary>
        /// Creates the logs one at a time, awaiting each call, so they are created in the order the
        /// commands arrive; the result is built up with Append and starts empty when there are no
        /// commands.
        /// </summary>
        private async Task<IEnumerable<TestCaseLogDto>> CreateAllAsync(IEnumerable<CreateTestCaseLog> createTestCaseLogs)
        {
            var testCaseLogs = Enumerable.Empty<TestCaseLogDto>();
            foreach (var cmd in createTestCaseLogs)
            {
                var testCaseLogDto =
                    await _testCaseLogService.CreateAsync(cmd);
                testCaseLogs = testCaseLogs.Append(testCaseLogDto);
            }

            return testCaseLogs;
        }

        /// <summary>
        /// Re-runs every log of an execution inside one RequiresNew unit of work; the re-execution
        /// is started first, then either automation is requested or manual logs are recreated.
        /// </summary>
        private async Task<TestExecutionDto> HandleTestReExecuteAsync(StartTestReExecution command, TestExecutionDto testExecutionDto)
        {
            // Throws through ValidateTestCaseLogsForExecution when the execution has no logs, so
            // no re-execution is started for an empty run.
            var testCaseLogs = await _testCaseLogService.GetTestCaseLogsWithTestCase(testExecutionDto.Id);
            ValidateTestCaseLogsForExecution(testCaseLogs.Select(x => x.Id));

            var isAutomated = command.ExecutionType == ExecutionType.Automated;

            using var scope = _serviceScopeFactory.CreateScope();
            var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();

            using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);
            var reTestExecutionDto = await StartReExecutionAsync(command);

            if (isAutomated)
            {
                // The automated branch receives the execution loaded before re-starting, while the
                // manual branch below receives the dto returned by StartReExecutionAsync, whose
                // RunId the new logs copy.
                await HandleReExecuteAutomatedAsync(testCaseLogs, testExecutionDto, command.ProjectId);
            }
            else
            {
                await HandleReExecuteManualAsync(reTestExecutionDto, testCaseLogs, command.CorrelationId);
            }

            await unitOfWork.CompleteAsync();

            return reTestExecutionDto;
        }

        /// <summary>
        /// Same flow as HandleTestReExecuteAsync but limited to the given TestCaseLogIds, and it
        /// returns the affected logs instead of the execution.
        /// </summary>
        private async Task<IEnumerable<TestCaseLogDto>> HandleTestCaseReExecuteAsync(StartTestCaseReExecution command,
            TestExecutionDto testExecutionDto)
        {
            var testCaseLogs = await _testCaseLogService.GetTestCaseLogsWithTestCase(testExecutionDto.Id, command.TestCaseLogIds);
            ValidateTestCaseLogsForExecution(testCaseLogs.Select(x => x.Id));

            var isAutomated = command.ExecutionType == ExecutionType.Automated;

            using var scope = _serviceScopeFactory.CreateScope();
            var uowProvider = scope.ServiceProvider.GetRequiredService<IUnitOfWorkProvider>();

            using var unitOfWork = uowProvider.Create(TransactionOption.RequiresNew);
            // Only the execution id and type are copied into the new command; the reassignment
            // means both branches below see the re-started execution.
            testExecutionDto = await StartReExecutionAsync(new StartTestReExecution{ TestExecutionId = command.TestExecutionId, ExecutionType = command.ExecutionType});

            IEnumerable<TestCaseLogDto> testCaseLogDtos;
            if (isAutomated)
            {
                testCaseLogDtos = await HandleReExecuteAutomatedAsync(testCaseLogs, testExecutionDto, command.ProjectId);
            }
            else
            {
                testCaseLogDtos = await HandleReExecuteManualAsync(testExecutionDto, testCaseLogs, command.CorrelationId);
            }

            await unitOfWork.CompleteAsync();

            return testCaseLogDtos;
        }
        
        /// <summary>
        /// We only re-exec each automation id once, that is what the filtered test logs take care of,
        /// however, we need to return all test logs unfiltered to the client.
        /// </summary>
        private async Task<IEnumerable<TestCaseLogDto>> HandleReExecuteAutomatedAsync(IEnumerable<TestCaseLogDto> testCaseLogs, TestExecutionDto testExecutionDto, Guid projectId)
        {
            // Logs without an AutomationId are dropped; if none remain, nothing is sent and an
            // error is raised.
            var automatedTestCaseLogs = testCaseLogs.Where(tcl => tcl.AutomationId.HasValue).ToList();

            if (!automatedTestCaseLogs.Any())
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestManagement_TestCaseReExecution_No_Associated_Automation,
                    ErrorCodes.Validation_TestManagement_TestCaseReExecution_No_Associated_Automation,
                    new KeyValuePair<string, object>("id", testExecutionDto.Id));
            }

            var filteredTestLogs = FilterDataDrivenReExecutions(automatedTestCaseLogs);

            // Only automation ids used by exactly one log are kept; e.g. logs L1 and L2 on
            // automation A plus L3 on B give {B: L3}, and A is skipped as data driven.
            var automationIdReExecutions = filteredTestLogs.Where(p => p.Value.Count == 1)
                .ToDictionary(d => d.Key, d => d.Value.FirstOrDefault());

            // Reached when every automation id maps to several logs, which is reported with the
            // multiple data-driven error text.
            if (!automationIdReExecutions.Any())
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_TestManagement_TestCaseReExecution_No_Associated_Automation, 
                    ErrorCodes.Validation_TestManagement_TestCaseReExecution_Multiple_DataDriven_TestCases,
                    new KeyValuePair<string, object>("id", testExecutionDto.Id));
            }

            await _simpleServiceBus.Send(new StartReExecution
            {
                TestExecutionId = testExecutionDto.Id, AutomationIdReExecutions = automationIdReExecutions, ProjectId = projectId,
                EnforceExecutionOrder = testExecutionDto.EnforceExecutionOrder,
            });
            return automatedTestCaseLogs;
        }

        /// <summary>
        /// Old logs are soft-deleted first and fresh logs are created for the same test cases,
        /// which picks up each case's current version and the re-execution's RunId.
        /// </summary>
        private async Task<IEnumerable<TestCaseLogDto>> HandleReExecuteManualAsync(TestExecutionDto testExecutionDto, IEnumerable<TestCaseLogDto> testCaseLogs, Guid correlationId)
        {
            await _testCaseLogService.BulkSoftDeleteAsync(testCaseLogs.Select(tcl => tcl.Id), true);
            return await CreateTestCaseLogsAsync(testExecutionDto, testCaseLogs, correlationId);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when the batch lookup yields no test cases.
        /// </summary>
        private async Task<IEnumerable<TestCaseLogDto>> CreateTestCaseLogsAsync(TestExecutionDto testExecutionDto, IEnumerable<TestCaseLogDto> testCaseLogs, Guid correlationId)
        {
            var testCaseIds = testCaseLogs.Select(tcl => tcl.TestCaseId).ToList();
            var testCaseDtos = await _testCaseService.GetBatchAsync(testCaseIds);

            if (testCaseDtos.Any())
            {
                var commands = BuildCreateTestCaseLogCommands(testCaseDtos, testExecutionDto, correlationId);
                return await CreateAllAsync(commands);
            }

            return null;
        }

        private async Task<TestExecutionDto> StartReExecutionAsync(StartTestReExecution startTestReExecution)
        {
            return await _testExecutionService.StartReExecutionAsync(startTestReExecution);
        }

        /// <summary>
        /// Raised when the caller asks for a different ExecutionType than the one stored; the
        /// stored type is formatted into the message.
        /// </summary>
        private static void ValidateTestExectionType(TestExecutionDto testExecutionDto, ExecutionType executionType)
        {
            if (testExecutionDto.ExecutionType != executionType)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_InvalidOperation, 
                    string.Format(CultureInfo.CurrentCulture, ErrorCodes.Validation_TestManagement_TestReExecution_ExecutionType_MisMatch, testExecutionDto.ExecutionType),
                    new KeyValuePair<string, object>("id", executionType));
            }
        }

        /// <summary>
        /// A re-run is refused while the execution's Status is not final, as decided by IsFinal.
        /// </summary>
        private static void ValidateTestExectionStatus(TestExecutionDto testExecutionDto)
        {
            if (!testExecutionDto.Status.IsFinal())
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_InvalidOperation, 
                    ErrorCodes.Validation_TestManagement_TestReExecution_TestExecution_Ongoing,
                    new KeyValuePair<string, object>("id", testExecutionDto.Status));
            }
        }

        private static void ValidateTestExecutionEnforceExecution(TestExecutionDto testExecutionDto)
        {
            if (testExecutionDto.EnforceExecutionOrder)
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_InvalidOperation, 
                    ErrorCodes.Validation_TestManagement_TestReExecution_EnforcedExecution_Enabled,
                    new KeyValuePair<string, object>("id", testExecutionDto.EnforceExecutionOrder));
            }
        }

        /// <summary>
        /// Shared by the re-run and pending-dispatch paths; an empty id sequence always throws
        /// before any write happens.
        /// </summary>
        private static void ValidateTestCaseLogsForExecution(IEnumerable<Guid> testCaseLogIds)
        {
            if (!testCaseLogIds.Any())
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation, ErrorCodes.Validation_TestManagement_TestCaseReExecution_No_Associated_TestCases);
            }
        }

        /// <summary>
        /// The filter is needed since we should only re-execute each test case once
        /// However, if we have a data driven test, we cannot re-execute it.
        /// </summary>
        private static IDictionary<Guid, List<ReExecution>> FilterDataDrivenReExecutions(IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            // Keys by AutomationId; callers pass only logs that have one, so the default value
            // never appears as a key from the code shown here.
            return testCaseLogs.GroupBy(tcl => tcl.AutomationId.GetValueOrDefault())
                .ToDictionary(g => g.Key, g => g.Select(tcl => new ReExecution { TestCaseLogId = tcl.Id, VariationId = tcl.VariationId, ExecutionOrder = tcl.ExecutionOrder}).ToList());
        }

        /// <summary>
        /// Checks, in order: the source must be TestManager, the type must not be Custom, and the
        /// run must not be Cancelled or Finished, nor Running unless it is still PendingAutomation.
        /// </summary>
        private static void ValidateEnablingEnforcedOrderedExecution(TestExecutionDto testExecution,
            IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            if (testExecution.Source != Source.TestManager)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation, ErrorCodes.EnforceOrderedExecution_InvalidExecutionSource);
            }

            if (testExecution.ExecutionType == ExecutionType.Custom)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation, ErrorCodes.EnforceOrderedExecution_InvalidExecutionType);
            }

            if (testExecution.Status == TestExecutionStatus.Cancelled ||
                testExecution.Status == TestExecutionStatus.Finished ||
                (testExecution.ExecutionType != ExecutionType.PendingAutomation &&
                 testExecution.Status == TestExecutionStatus.Running))
            {
                throw new CustomInvalidOperationException(
                    ApplicationErrorCode.TME_Validation_InvalidOperation,
                    string.Format(CultureInfo.InvariantCulture, ErrorCodes.EnforceOrderedExecution_InvalidExecutionState,
                        testExecution.Status));
            }

            // Any log with a non-empty VariationId blocks enabling, matching the clean-up that
            // disables ordering when variations exist.
            if (testCaseLogs.Any(tcl => !string.IsNullOrEmpty(tcl.VariationId)))
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation, ErrorCodes.EnforceOrderedExecution_ContainsVariations);
            }

            // At most 300 logs may be ordered; 300 passes and 301 throws with the limit in the
            // message.
            if (testCaseLogs.Count() > 300)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.TME_Validation_InvalidOperation,
                    string.Format(CultureInfo.InvariantCulture,
                        ErrorCodes.EnforceOrderedExecution_TestCaseLog_GreaterThanAllowedValue, 300));
            }
        }

        /// <summary>
        /// Assigns 1, 2, 3, ... in enumeration order by changing the dtos in place; nothing is
        /// saved here.
        /// </summary>
        private static void InitializeOrderValue(IEnumerable<TestCaseLogDto> testCaseLogs)
        {
            var i = 1;
            
            foreach (var testCaseLog in testCaseLogs)
            {
                testCaseLog.ExecutionOrder = i++;
            }
        }

        /// <summary>
        /// Called before finishing an ordered execution; if any log has a data variation,
        /// EnforceExecutionOrder is switched off, otherwise nothing changes.
        /// </summary>
        private async Task HandleOrderingForTestCaseLogsWithDataVariationAsync(Guid testExecutionId, Guid correlationId)
        {
            var testCaseLogs = await _testCaseLogService.GetAllByExecutionIdAsync(testExecutionId);

            if (testCaseLogs.Any(tcl => !string.IsNullOrEmpty(tcl.VariationId)))
            {
                var updateEnforceExecutionOrder = new UpdateEnforceExecutionOrder
                {
                    CorrelationId = correlationId,
                    EnforceExecutionOrder = false,
                    TestExecutionId = testExecutionId,
                };

                // Goes straight to the execution service, bypassing
                // UpdateEnforceExecutionOrderAsync above, so no validation or numbering runs for
                // this disable.
                await _testExecutionService.UpdateEnforceExecutionOrderAsync(updateEnforceExecutionOrder);
            }
        }
    }
}
