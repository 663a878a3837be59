/*
 * Closes out a platform tenant decommission once it has finished. It ignores other operation types
 * and in-progress updates, then finds the matching audit record and stores the end time and final
 * status on it. Finally it reports the tenant as deleted to the callback URL carried in the
 * message. The audit update always happens before the OMS notification.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Oms;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Handlers;

public class TenantDecommissionEventHandler : BaseEventHandler, IHandle<TenantDecommissionFinished>
{
    private readonly ITenantDecommissionAuditService _tenantDecommissionAuditService;
    private readonly IOmsService _omsService;

    public TenantDecommissionEventHandler(ISimpleServiceBus simpleServiceBus, ITenantDecommissionAuditService tenantDecommissionAuditService, IOmsService omsService) : base(simpleServiceBus)
    {
        _tenantDecommissionAuditService = tenantDecommissionAuditService;
        _omsService = omsService;
    }

    public async Task Handle(TenantDecommissionFinished message)
    {
        // Only a PlatformTenantDecommission whose status is no longer InProgress is processed
        // further.
        if (message.OperationType != TenantDecommissionOperationType.PlatformTenantDecommission || message.OperationStatus == TenantDecommissionOperationStatus.InProgress) return;

        var tenantDecomAuditLogs = await _tenantDecommissionAuditService.GetAsync(new TenantDecommissionAuditRequestModelDto
        {
            OperationId = message.OperationId,
            TenantId = message.TenantId,
            OperationType = message.OperationType
        });

        // A null or empty result skips both the audit update and the OMS call.
        if (tenantDecomAuditLogs?.Any() is true)
        {
            // If several audit records match, only the first is updated.
            var tenantDecomAuditLog = tenantDecomAuditLogs.First();

            var updateCommand = new UpdateTenantDecommissionAudit
            {
                Id = tenantDecomAuditLog.Id,
                OperationEnd = message.OperationEnd,
                OperationStatus = message.OperationStatus
            };
            await _tenantDecommissionAuditService.UpdateAsync(updateCommand).ConfigureAwait(false);
            // This runs after the audit update, so if this call fails the audit record already
            // holds the final status. The status sent is the fixed text Deleted, whatever the
            // OperationStatus in the message.
            await _omsService.UpdateStatusOnOmsAsync(message.CallbackUrl, new OmsRequestDto { Status = "Deleted" });
        }
    }
}
