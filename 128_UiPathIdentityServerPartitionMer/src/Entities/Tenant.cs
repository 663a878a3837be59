/*
 * Created tenant, combining the deserialized response fields with the caller's organization id.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.IdentityServer.PartitionMerge.Entities;

[ExcludeFromCodeCoverage]
public sealed record Tenant(string Name, string Id, string Status, string OrganizationId, string OperationId);
