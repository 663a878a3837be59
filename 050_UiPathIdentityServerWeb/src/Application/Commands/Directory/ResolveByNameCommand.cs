/*
 * Identifies a directory entity to resolve by its name and the kind of entity sought.
 */
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Web.Application.Commands.Directory
{
    public class ResolveByNameCommand
    {
        public string EntityName { get; set; }
        public DirectoryEntityType EntityType { get; set; }
    }
}
