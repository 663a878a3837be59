/*
 * Lowercases package ids, for example "My.Package" to "my.package", rejecting null.
 */
using System;

namespace UiPath.Orchestrator.NuGet3.Server
{
	internal static class Normalizer
	{
		internal static string NormalizePackageId( string packageId ) => packageId?.ToLowerInvariant() ?? throw new ArgumentNullException( nameof( packageId ) );
	}
}
