/*
 * Decides, each time a single test case execution finishes, whether the whole test execution it
 * belongs to can now be closed. It loads the execution and all its test case logs within one
 * scope, and keeps only logs from the execution's current run that have no end time. While any
 * such log remains it does nothing. Once none remain it sends either a re-execution finish command
 * or a normal finish command, chosen by the run number.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Handlers
{
    public class FinishExecutionHandler : BaseEventHandler, IHandle<TestCaseExecutionFinished>
    {
        private readonly ILogger<FinishExecutionHandler> _logger;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public FinishExecutionHandler(ILogger<FinishExecutionHandler> logger, IServiceScopeFactory serviceScopeFactory, ISimpleServiceBus simpleServiceBus)
            : base(simpleServiceBus)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
        }

        public async Task Handle(TestCaseExecutionFinished message)
        {
            _logger.LogInformation($"Received {nameof(TestCaseExecutionFinished)} event: {message}");

            using var scope = _serviceScopeFactory.CreateScope();

            var testExecutionService = scope.ServiceProvider.GetRequiredService<ITestExecutionService>();
            var testCaseLogService = scope.ServiceProvider.GetRequiredService<ITestCaseLogService>();

            // Both reads use the TestExecutionId from the event and resolve their services from
            // the same scope.
            var testExecution = await testExecutionService.GetByIdAsync(message.TestExecutionId);

            var testCaseLogs = await testCaseLogService.GetAllByExecutionIdAsync(message.TestExecutionId);
            // Logs from earlier runs are ignored. For RunId 2, an open log left over from run 1
            // does not block finishing, but an open log from run 2 does.
            var unfinishedTestCaseLogs = testCaseLogs.Where(log => log.ExecutionEnd == null && log.RunId == testExecution.RunId);

            if (!unfinishedTestCaseLogs.Any())
            {
                // A RunId above 1 marks a re-run, which is closed through the re-execution command
                // without checking ExecutionFinished; run 1 takes the normal finish path.
                if (testExecution.RunId > 1)
                {
                    var finishReExecution = new FinishTestReExecution
                    {
                        CorrelationId = message.CorrelationId,
                        Id = testExecution.Id
                    };

                    // The placeholder is filled with the command object by the logger's structured
                    // logging, not by string interpolation.
                    _logger.LogInformation("Sending command to finish re test execution: {finishTestReExecution}", finishReExecution);
                    await testExecutionService.FinishReExecutionAsync(finishReExecution);
                }
                else if (testExecution.ExecutionFinished == null)
                {
                    // The normal finish is sent only while ExecutionFinished is still null, so a
                    // repeated event for an already closed first run does nothing.
                    // AllowExternalEntity is true only when the execution's source is ThirdParty.
                    var finishExecution = new FinishTestExecution
                    {
                        CorrelationId = message.CorrelationId,
                        Id = testExecution.Id,
                        AllowExternalEntity = testExecution.Source == Source.ThirdParty
                    };

                    _logger.LogInformation("Sending command to finish test execution: {finishTestExecution}", finishExecution);
                    await testExecutionService.FinishAsync(finishExecution);
                }
            }
        }
    }
}
