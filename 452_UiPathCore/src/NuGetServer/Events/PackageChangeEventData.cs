/*
 * Payload of package-change coordination messages, holding a nullable tenant id and the NuGet
 * server package affected.
 */
using NuGet.Server.Core.Infrastructure;


namespace UiPath.Core.NugetServer.Events
{
    public class PackageChangeEventData
    {
        public PackageChangeEventData(int? tenantId, ServerPackage package)
        {
            TenantId = tenantId;
            Package = package;
        }

        public int? TenantId { get; set; }
        public ServerPackage Package { get; set; }
    }
}
