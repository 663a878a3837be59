/*
 * JSON body returned when a tenant is created, deserialized by IdentityClient.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.IdentityServer.PartitionMerge.Entities;

[ExcludeFromCodeCoverage]
public sealed record TenantResponse(string Name, string Id, string Status, string OperationId);
