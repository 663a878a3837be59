/*
 * Turns test-execution commands into published events, and applies the start and reporting-date
 * commands to stored executions. The Handle(ICommand, entity) dispatcher switches on the command's
 * runtime type and publishes one event, or two when a re-execution starts. Each event is built
 * from the command, from the entity passed in, or from the execution's test case logs. The three
 * typed Handle overloads each pass their command and the execution id it carries to
 * UpdateEntityAsync, then map the saved entity to a DTO. A command that matches no case publishes
 * nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AutoMapper;
using FluentMigrator.Builders.Insert;
using FluentValidation;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Text.Json;
using Microsoft.Extensions.Configuration;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using System.Threading;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Constants;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore.Diagnostics;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using UiPath.Scheduler.Core;
using Microsoft.EntityFrameworkCore.Query;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestExecutionService :
    BaseEntityWithIdService<TestManagementDbContext, TestExecutionEntity, TestExecutionDto>,
    ITestExecutionService, ITestExecutionQueryService
{
    /// <summary>
    /// Events here copy ProjectId, Status and timestamps from the entity, so the caller should pass
    /// the entity as it stands after the command was applied.
    /// </summary>
    public async Task Handle(ICommand command, TestExecutionEntity entity)
    {
        switch (command)
        {
            // The update event is built from the entity, with its CorrelationId overwritten by the
            // command's CorrelationId.
            case UpdateTestExecutionFromImport:
                await this.PublishFromAsync<TestExecutionUpdated>(entity, p => p.CorrelationId = command.CorrelationId);
                break;
            case StartTestExecution:
                await this.PublishFromAsync<TestExecutionStarted>(command);
                break;
            // Publishes two events in this order: first the update event built from the entity,
            // then the started event built from the command.
            case StartTestReExecution:
                await this.PublishFromAsync<TestExecutionUpdated>(entity, p => p.CorrelationId = command.CorrelationId);
                await this.PublishFromAsync<TestReExecutionStarted>(command);
                break;
            // This event is filled from the command's own fields, not from the entity, so it
            // carries the requested reporting date even if the entity differs.
            case SetReportingDate setReportingDateCmd:
                var setReportingDateEvt = new TestExecutionReportingDateChanged
                {
                    Id = setReportingDateCmd.TestExecutionId,
                    ReportingDate = setReportingDateCmd.ReportingDate,
                    CorrelationId = setReportingDateCmd.CorrelationId,
                };

                await PublishAsync(setReportingDateEvt);
                break;
            case FinishTestExecution finishTestExecutionCmd:
                // The execution's case logs are projected to result DTOs inside the database
                // query, which runs with the service's CancellationToken.
                var testCaseResults = await _mapper.ProjectTo<TestCaseResultDto>(GetQueryable<TestCaseLogEntity>().Where(tcl => tcl.TestExecutionId.Equals(entity.Id)))
                    .ToListAsync(CancellationToken);
                var executionFinished = new TestExecutionFinished
                {
                    CorrelationId = finishTestExecutionCmd.CorrelationId,
                    Id = finishTestExecutionCmd.Id,
                    ProjectId = entity.ProjectId,
                    TestCaseResults = testCaseResults,
                    ExecutionFinished = (DateTime)entity.ExecutionFinished,
                    ExecutionStart = (DateTime)entity.ExecutionStart,
                    Status = entity.Status,
                };
                await PublishAsync(executionFinished);
                break;
            case FinishTestReExecution finishTestReExecutionCmd:
                // Unlike the finish case, the logs come through a log service resolved from a new
                // DI scope, are mapped in memory, and the event takes its context from the
                // operation context accessor rather than a correlation id. The scope is disposed
                // after publishing.
                using (var scope = _serviceScopeFactory.CreateScope())
                {
                    var testCaseLogService = scope.ServiceProvider.GetRequiredService<Abstractions.ServiceInterfaces.ITestCaseLogService>();
                    var testCaseLogs = await testCaseLogService.GetAllByExecutionIdAsync(entity.Id);
                    var reExecutionFinished = new TestReExecutionFinished()
                    {
                        Id = finishTestReExecutionCmd.Id,
                        ProjectId = entity.ProjectId,
                        TestCaseResults = _mapper.Map<IEnumerable<TestCaseResultDto>>(testCaseLogs),
                        Status = entity.Status
                    }.UseEventContext(_operationContextAccessor);

                    await PublishAsync(reExecutionFinished);
                }
                break;
        }
    }
    
    /// <summary>
    /// The command is applied via TestExecutionId. The mapped DTO is discarded, since this overload
    /// returns a plain Task.
    /// </summary>
    public async Task Handle(SetReportingDate setReportingDate)
    {
        var result = await UpdateEntityAsync(setReportingDate, setReportingDate.TestExecutionId);
        MapToDto(result);
    }

    public async Task<TestExecutionDto> Handle(StartTestExecution startTestExecution)
    {
        // A start command identifies its execution by Id, whereas a re-execution start uses
        // TestExecutionId.
        var result = await UpdateEntityAsync(startTestExecution, startTestExecution.Id);
        return MapToDto(result);
    }

    public async Task<TestExecutionDto> Handle(StartTestReExecution startTestReExecution)
    {
        var result = await UpdateEntityAsync(startTestReExecution, startTestReExecution.TestExecutionId);
        return MapToDto(result);
    }
}
