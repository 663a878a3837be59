using System;
using System.Linq;

namespace UiPath.TestManagementHub.Common.FeatureFlags;

/// <summary>
/// Name of a feature toggle, as asked of IFeatureFlagService; FromName turns a configured or
/// attribute-given name back into the toggle, ignoring case.
/// </summary>
public sealed class Feature : IEquatable<Feature>
{
    public static readonly Feature ActivityCoverage = new(nameof(ActivityCoverage));
    public static readonly Feature AIGenTCEnabled = new(nameof(AIGenTCEnabled));
    public static readonly Feature ConnectorDeprecationEnabled = new(nameof(ConnectorDeprecationEnabled));
    public static readonly Feature CustomRoles = new(nameof(CustomRoles));
    public static readonly Feature EnableOrchestratorDataSync = new(nameof(EnableOrchestratorDataSync));
    public static readonly Feature EnforceExecutionOrder = new(nameof(EnforceExecutionOrder));
    public static readonly Feature InsightsEnabled = new(nameof(InsightsEnabled));
    public static readonly Feature LongRunning = new(nameof(LongRunning));
    public static readonly Feature MultiTenancy = new(nameof(MultiTenancy));
    public static readonly Feature NotificationService = new(nameof(NotificationService));
    public static readonly Feature OverrideResult = new(nameof(OverrideResult));
    public static readonly Feature ParameterizeTests = new(nameof(ParameterizeTests));
    public static readonly Feature PendingExecution = new(nameof(PendingExecution));
    public static readonly Feature ProjectAuthorization = new(nameof(ProjectAuthorization));
    public static readonly Feature ReExecution = new(nameof(ReExecution));
    public static readonly Feature RPATenantProcessMap = new(nameof(RPATenantProcessMap));
    public static readonly Feature SAPChangeImpactMining = new(nameof(SAPChangeImpactMining));
    public static readonly Feature SAPConnector = new(nameof(SAPConnector));
    public static readonly Feature SignalR = new(nameof(SignalR));
    public static readonly Feature TenantLevelRbac = new(nameof(TenantLevelRbac));

    private static readonly Feature[] All =
    {
        ActivityCoverage, AIGenTCEnabled, ConnectorDeprecationEnabled, CustomRoles, EnableOrchestratorDataSync,
        EnforceExecutionOrder, InsightsEnabled, LongRunning, MultiTenancy, NotificationService, OverrideResult,
        ParameterizeTests, PendingExecution, ProjectAuthorization, ReExecution, RPATenantProcessMap,
        SAPChangeImpactMining, SAPConnector, SignalR, TenantLevelRbac
    };

    private Feature(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public static Feature FromName(string name)
    {
        return All.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase))
               ?? throw new ArgumentException($"Unknown feature '{name}'.", nameof(name));
    }

    public bool Equals(Feature other) => other is not null && Name == other.Name;

    public override bool Equals(object obj) => Equals(obj as Feature);

    public override int GetHashCode() => Name.GetHashCode();

    public override string ToString() => Name;
}
