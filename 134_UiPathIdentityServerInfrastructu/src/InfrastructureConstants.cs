/*
 * Single shared constant naming the database schema for this infrastructure.
 */
namespace UiPath.IdentityServer.Infrastructure
{
public static class InfrastructureConstants
    {
        public const string IdentityServerDbSchema = "identity";
    }
}
