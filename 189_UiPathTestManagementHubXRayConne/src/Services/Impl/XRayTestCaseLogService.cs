/*
 * Stores and reads per-test-case execution log rows through the generic base entity service, which
 * does the create and update work from a command and a composite key. A null variation ID is
 * turned into an empty string both when a row is created and when an update key is built, so
 * updates find rows that were created without a variation. Deletion and the read path both select
 * rows by test execution ID. The read path also joins each row to its test case to attach the Jira
 * key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.XRay.Connector.Persistence;
using UiPath.TestManagementHub.XRay.Connector.Domain;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Commands;
using UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs;
using System.Linq.Expressions;

namespace UiPath.TestManagementHub.XRay.Connector.Services.Impl;

[UnitOfWork(enabled: true)]
public class XRayTestCaseLogService(
    IDbContextProvider<XRayConnectorDbContext> dbContextProvider,
    IServiceUtilities<XRayTestCaseLogService> serviceUtilities
    ) : BaseEntityService<XRayConnectorDbContext, XRayTestCaseLogEntity, XRayTestCaseLogWithKey, XRayTestCaseLogKey>(dbContextProvider, serviceUtilities), IXRayTestCaseLogService
{
    /// <summary>
    /// Key lookups in the base service use the key's own predicate, so which key parts must match
    /// is decided by XRayTestCaseLogKey.
    /// </summary>
    protected override Expression<Func<XRayTestCaseLogEntity, bool>> GetEntityIdPredicate(XRayTestCaseLogKey id)
    {
        return id.GetLogicPredicate();
    }

    protected override Task OnBeforeCreate(XRayTestCaseLogEntity entity, ICommand command)
    {
        // Stored rows never hold a null variation, which matches the empty-string fallback used
        // when the update key is built.
        entity.VariationId ??= string.Empty;
        return base.OnBeforeCreate(entity, command);
    }

    public async Task CreateXRayTestCaseLogAsync(CreateXRayTestCaseLog createXRayTestCaseLog)
    {
        await CreateEntityAsync(createXRayTestCaseLog);
    }

    public async Task UpdateXRayTestCaseLogAsync(UpdateXRayTestCaseLog updateXRayTestCaseLog)
    {
        // The key is built from test case, execution, run and variation, with the same
        // null-to-empty fallback as on create.
        var updatedEntity = await UpdateEntityAsync(updateXRayTestCaseLog, new XRayTestCaseLogKey(updateXRayTestCaseLog.TestCaseId, updateXRayTestCaseLog.TestExecutionId, updateXRayTestCaseLog.RunId, updateXRayTestCaseLog.VariationId ?? string.Empty), false);
        // A missing row is only logged and no exception is raised, so the caller cannot tell
        // whether anything was updated.
        if (updatedEntity == null)
        {
            _logger.LogInformation("TestCaseLog not found in XRayDb: " +
                      $"TestCaseId {updateXRayTestCaseLog.TestCaseId}, " +
                      $"TestExecutionId {updateXRayTestCaseLog.TestExecutionId}, " +
                      $"VariationId {updateXRayTestCaseLog.VariationId}");
        }
    }

    public async Task DeleteXRayTestCaseLogsByTmTestExecutionIdAsync(Guid tmTestExecutionId)
    {
        var testCaseLogsToDelete = await GetQueryable().Where(tcl => tcl.TestExecutionId == tmTestExecutionId).ToListAsync(_operationContextAccessor.CancellationToken);
        // With no matching rows, the method returns before RemoveRange and SaveChangesAsync are
        // called.
        if (!testCaseLogsToDelete.Any())
            return;

        var dbContext = GetDbContext();
        dbContext.TestCaseLogs.RemoveRange(testCaseLogsToDelete);
        await dbContext.SaveChangesAsync(_operationContextAccessor.CancellationToken);
    }

    public async Task<IEnumerable<XRayTestCaseLogWithKey>> GetTestCaseLogsByTmTestExecutionIdAsync(Guid tmTestExecutionId)
    {
        _logger.LogDebug($"GetTestCaseLogsByTmTestExecutionId {tmTestExecutionId}");
        var dbContext = GetDbContext();
        // This is an inner join, so a log with no test case whose TmTestCaseId matches its
        // TestCaseId is dropped. A log whose Jira key is null or empty is also dropped. A log that
        // matches several test cases appears once per match.
        return await GetQueryable().
                    Where(tcl => tcl.TestExecutionId == tmTestExecutionId).
                    Join(
                        dbContext.TestCases,
                        tcl => tcl.TestCaseId,
                        tc => tc.TmTestCaseId,
                        (tcl, tc) => new XRayTestCaseLogWithKey
                        {
                            TestCaseId = tcl.TestCaseId,
                            TestExecutionId = tcl.TestExecutionId,
                            VariationId = tcl.VariationId,
                            ExecutionStart = tcl.ExecutionStart,
                            ExecutionEnd = tcl.ExecutionEnd,
                            Result = tcl.Result,
                            TestKey = tc.JiraKey
                        }
                    ).
                    Where(tcltc => tcltc.TestKey != null && tcltc.TestKey != string.Empty).
                    ToListAsync(_operationContextAccessor.CancellationToken);
    }
}
