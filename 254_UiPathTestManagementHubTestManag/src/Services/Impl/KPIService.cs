/*
 * Computes the dashboard KPI figures. Automation rate and coverage are counted from the
 * test-management database and turned into percentages by one shared helper. Defect counts come
 * from the project's first connector that has the Defect capability, through the defect KPI
 * facade. Known facade failures are turned into a status on the returned DTO rather than thrown.
 * Every database query uses the current operation's cancellation token.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class KPIService : IKPIService
{
    // KPI Decimal places
    private const int KpiDecimalPlaces = 2;
    private readonly IDbContextProvider<TestManagementDbContext> _dbContextProvider;
    private readonly IServiceUtilities<KPIService> _serviceUtilities;
    private readonly IDefectKPIFacade _defectKPIFacade;
    private readonly IConnectorService _connectorService;
    /// <summary>
    /// Falls back to CancellationToken.None when there is no operation context, so the queries
    /// still run without a request scope.
    /// </summary>
    private CancellationToken CancellationToken => _serviceUtilities.OperationContextAccessor.OperationContext?.CancellationToken ?? CancellationToken.None;

    public KPIService(IDbContextProvider<TestManagementDbContext> dbContextProvider,
                      IServiceUtilities<KPIService> serviceUtilities,
                      IDefectKPIFacade defectKPIFacade,
                      IConnectorService connectorService)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _serviceUtilities = serviceUtilities ?? throw new ArgumentNullException(nameof(serviceUtilities));
        _defectKPIFacade = defectKPIFacade ?? throw new ArgumentNullException(nameof(defectKPIFacade));
        _connectorService = connectorService ?? throw new ArgumentNullException(nameof(connectorService));
    }

    public async Task<KPIAutomationRateDto> GetAutomationRateKPIAsync()
    {
        var dbContext = _dbContextProvider.GetDbContext();
        var testcases = dbContext.TestCases;
        var totalCount = await testcases.CountAsync(CancellationToken);
        // A test case counts as automated when its AutomationId is set. The total and the
        // automated count come from two separate count queries over all test cases, with no
        // project filter.
        var automatedCount = await testcases.CountAsync(x => x.AutomationId != null, CancellationToken);
        
        return CalculateAutomationRate(totalCount, automatedCount);
    }

    public async Task<KPICoverageDto> GetCoverageKPIAsync(Guid projectId)
    {
        var dbContext = _dbContextProvider.GetDbContext();
        var data = await dbContext.Requirements
            .Where(req => req.ProjectId == projectId)
            .Include(req => req.RequirementTestCaseAssignments)
            .Select(req => new { Assigned = req.RequirementTestCaseAssignments.Any() })
            .ToListAsync(CancellationToken);

        var totalCount = data.Count;
        var coveredCount = data.Count(x => x.Assigned);

        var totalCoverage = CalculatePercentage(coveredCount, totalCount);
        return new KPICoverageDto { TotalCoverage = totalCoverage };
    }

    public async Task<KPIConnectorDefectsDto> GetConnectorDefectsKPIAsync(Guid projectId)
    {
        var connector = await ResolveDefectConnectorTypeAsync(projectId);

        // A missing connector and a connector whose type string is empty both report status None
        // without calling the facade.
        if (string.IsNullOrEmpty(connector?.TypeAsString))
        {
            return new KPIConnectorDefectsDto { Status = ConnectorKPIStatus.None };
        }

        return await TryGetDefectCountAsync(connector.Id, connector.TypeAsString);
    }
    private async Task<ConnectorDto> ResolveDefectConnectorTypeAsync(Guid projectId)
    {
        var connectors = await _connectorService
            .GetWithCapabilityForProject(Connectors.ConnectorContract.CapabilityType.Defect, projectId);

        // When several connectors have the Defect capability, only the first one returned is used.
        return connectors.FirstOrDefault();

    }
    /// <summary>
    /// Only three exception types are caught. A defect KPI failure becomes Failed and a not-found
    /// connector becomes None. An unauthorized connector becomes Unauthorized, and that result also
    /// carries the connector id and type. Any other exception reaches the caller.
    /// </summary>
    private async Task<KPIConnectorDefectsDto> TryGetDefectCountAsync(Guid connectionId, string connectionType)
    {
        try
        {
            return await _defectKPIFacade.GetConnectorDefectDtoAsync(connectionId, connectionType);
        }
        catch(ConnectorDefectKPIException cdkex)
        {
            _serviceUtilities.Logger.LogError(cdkex, $"Defects for connection {connectionId} not found.");

            return new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.Failed
            };
        }
        catch(CustomNotFoundException cnfex)
        {
            _serviceUtilities.Logger.LogError(cnfex, $"Connector with {connectionId} not found.");

            return new KPIConnectorDefectsDto
            {
                Status = ConnectorKPIStatus.None
            };
        }
        catch(ConnectorUnauthorizedException)
        {
            return new KPIConnectorDefectsDto()
            {
                Status = ConnectorKPIStatus.Unauthorized,
                ConnectorId = connectionId,
                ConnectorType = connectionType
            };
        }
    }

    private static KPIAutomationRateDto CalculateAutomationRate(int totalCount, int automated)
    {
        // The two rates are rounded separately. For example, 7 total and 2 automated give 28.57
        // automated and 71.43 only manual.
        var onlyManual = totalCount - automated;
        return new KPIAutomationRateDto
        {
            AutomationRate = CalculatePercentage(automated, totalCount),
            OnlyManualRate = CalculatePercentage(onlyManual, totalCount),
        };
    }
    private static decimal CalculatePercentage(int numerator, int denominator)
    {
        // If either value is zero or negative, the result is 0, which also avoids division by
        // zero. Math.Round on a decimal rounds half to even, so 1 of 800 gives 0.125, which rounds
        // to 0.12.
        return numerator <= 0 || denominator <= 0 ? 0 : Math.Round(((decimal)numerator / denominator) * 100, 2); // 2 decimals precision
    }
}
