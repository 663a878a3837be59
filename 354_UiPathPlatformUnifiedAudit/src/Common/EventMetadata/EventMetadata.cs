/*
 * Holds process-wide registries of audit event sources, split into organization-level and
 * tenant-level, which Initialize fills once by running each per-source initializer; readers see
 * them through read-only views.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UiPath.Platform.UnifiedAudit.Common.Core.Events;

namespace UiPath.Platform.UnifiedAudit.Common.EventMetadata;

public static class EventMetadata
{
    /// <summary>
    /// Keys are source names compared case-insensitively, so identity and Identity collide.
    /// </summary>
    private static Dictionary<string, AuditEventSource> _orgSources = new Dictionary<string, AuditEventSource>(StringComparer.OrdinalIgnoreCase);
    private static Dictionary<string, AuditEventSource> _tenantSources = new Dictionary<string, AuditEventSource>(StringComparer.OrdinalIgnoreCase);

    internal static void AddOrgSource(AuditEventSource source)
    {
        _orgSources.Add(source.Name, source);
    }

    internal static void AddTenantSource(AuditEventSource source)
    {
        _tenantSources.Add(source.Name, source);
    }

    public static IReadOnlyDictionary<string, AuditEventSource> OrgSources => _orgSources;

    public static IReadOnlyDictionary<string, AuditEventSource> TenantSources => _tenantSources;

    static int _initialized = 0;
    public static void Initialize()
    {
        // Only the call that swaps 0 to 1 registers sources; every later call returns at once,
        // since a second registration would make Dictionary.Add throw on the duplicate name.
        if (Interlocked.CompareExchange(ref _initialized, 1, 0) != 0)
        {
            return;
        }

        Identity_Metadata.Initialize();
        oms_Metadata.Initialize();
        Sample_Do_Not_Use_Metadata.Initialize();
        Orchestrator_Metadata.Initialize();
    }
}
