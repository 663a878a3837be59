/*
 * Turns test-execution events into reporting records of per-outcome case counts. Each handler
 * tallies the event's case results with the nested accumulator and builds a create or update
 * command. It sends the command to an IResultWriter resolved from a new DI scope for that message.
 * Finished events create a record and overrides update one. Re-executions first create a record if
 * none is present, then update it.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Reporting.Handlers
{
    public class TestExecutionResultHandler : BaseEventHandler,
        IHandle<TestExecutionFinished>,
        IHandle<TestExecutionResultOverriden>,
        IHandle<TestReExecutionFinished>,
        ISubscriberRegistrar
    {
        /// <summary>
        /// Each Handle creates its own scope from this and disposes it when the method returns, so
        /// scoped services live for one message only.
        /// </summary>
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Used by the re-execution handler; the override handler resolves its mapper from the
        /// scope instead.
        /// </summary>
        private readonly IMapper _mapper;

        public TestExecutionResultHandler(IServiceScopeFactory serviceScopeFactory, ISimpleServiceBus simpleServiceBus, IMapper mapper) : base(simpleServiceBus)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _mapper = mapper;
        }

        public async Task Handle(TestExecutionFinished message)
        {
            // The four counts always add up to the number of case results in the message.
            var accumulated = AccumulatedTestCaseResults.FromTestCaseResults(message.TestCaseResults);

            var cmd = new CreateExecutionResult()
            {
                CorrelationId = message.CorrelationId,
                TestExecutionId = message.Id,
                ProjectId = message.ProjectId,
                Passed = accumulated.Passed,
                Failed = accumulated.Failed,
                NoResult = accumulated.NoResult,
                NotExecuted = accumulated.NotExecuted,
                ExecutionFinished = message.ExecutionFinished,
                ExecutionStart = message.ExecutionStart,
                ReportingDate = message.ExecutionStart
            };

            using var scope = _serviceScopeFactory.CreateScope();
            var resultWriter = scope.ServiceProvider.GetRequiredService<IResultWriter>();
            await resultWriter.CreateExecutionResultAsync(cmd);
        }

        public async Task Handle(TestExecutionResultOverriden message)
        {
            var accumulated = AccumulatedTestCaseResults.FromTestCaseResults(message.TestCaseResults);

            using var scope = _serviceScopeFactory.CreateScope();
            var mapper = scope.ServiceProvider.GetRequiredService<IMapper>();
            var resultWriter = scope.ServiceProvider.GetRequiredService<IResultWriter>();

            // The mapping supplies the remaining fields, and the four counts are then overwritten
            // with the tally, whatever the mapping set for them.
            var cmd = mapper.Map<UpdateExecutionResult>(message);
            cmd.Passed = accumulated.Passed;
            cmd.Failed = accumulated.Failed;
            cmd.NoResult = accumulated.NoResult;
            cmd.NotExecuted = accumulated.NotExecuted;

            await resultWriter.UpdateExecutionResultAsync(cmd);
        }

        public async Task Handle(TestReExecutionFinished message)
        {
            var accumulated = AccumulatedTestCaseResults.FromTestCaseResults(message.TestCaseResults);

            using var scope = _serviceScopeFactory.CreateScope();
            var resultWriter = scope.ServiceProvider.GetRequiredService<IResultWriter>();
            var createCommand = _mapper.Map<CreateExecutionResult>(message);
            createCommand.Passed = accumulated.Passed;
            createCommand.Failed = accumulated.Failed;
            createCommand.NoResult = accumulated.NoResult;
            createCommand.NotExecuted = accumulated.NotExecuted;

            // Creating before updating gives the update a record to act on even when none existed.
            // Both commands carry the same counts.
            await resultWriter.CreateExecutionResultIfNotPresentAsync(createCommand);

            var cmd = _mapper.Map<UpdateExecutionResult>(message);
            cmd.Passed = accumulated.Passed;
            cmd.Failed = accumulated.Failed;
            cmd.NoResult = accumulated.NoResult;
            cmd.NotExecuted = accumulated.NotExecuted;

            await resultWriter.UpdateExecutionResultAsync(cmd);
        }

        private class AccumulatedTestCaseResults
        {
            public int Passed { get; private set; }
            public int Failed { get; private set; }
            public int NoResult { get; private set; }
            public int NotExecuted { get; private set; }

            /// <summary>
            /// A missing ExecutionEnd takes precedence over Result. For example, one case with no
            /// end, two Passed and one other value give NotExecuted 1, Passed 2, NoResult 1, Failed
            /// 0. An empty sequence gives all zeros, and a null sequence throws in the foreach.
            /// </summary>
            public static AccumulatedTestCaseResults FromTestCaseResults(IEnumerable<TestCaseResultDto> testCaseResults)
            {
                var r = new AccumulatedTestCaseResults();
                foreach (var testCaseResult in testCaseResults)
                {
                    if (!testCaseResult.ExecutionEnd.HasValue)
                    {
                        r.NotExecuted++;
                        continue;
                    }

                    switch (testCaseResult.Result)
                    {
                        case Result.Passed:
                            r.Passed++;
                            break;
                        case Result.Failed:
                            r.Failed++;
                            break;
                        default:
                            // Any value other than pass or fail counts as no result.
                            r.NoResult++;
                            break;
                    }
                }
                return r;
            }
        }

        /// <summary>
        /// These explicit interface members are reachable only through an ISubscriberRegistrar
        /// reference, and they forward to the base class's subscription methods.
        /// </summary>
        void ISubscriberRegistrar.StartSubscribing() => base.StartSubscribing();

        void ISubscriberRegistrar.StopSubscribing() => base.StopSubscribing();

    }
}
