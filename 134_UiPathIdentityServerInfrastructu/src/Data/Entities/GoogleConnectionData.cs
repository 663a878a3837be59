/*
 * Empty class with no members, so it carries no data.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class GoogleConnectionData
    {
    }
}
