/*
 * Shape of the token endpoint's JSON reply, of which Access_Token is read.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.IdentityServer.PartitionMerge.Clients.Identity;

[ExcludeFromCodeCoverage]
internal sealed record IdentityResponse(string Access_Token, string Expires_In, string Token_Type, string Scope);
