/*
 * Identifies a directory entity to resolve by its id and the kind of entity sought.
 */
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;

namespace UiPath.IdentityServer.Web.Application.Commands.Directory
{
    public class ResolveCommand
    {
        public string EntityId { get; set; }
        public DirectoryEntityType EntityType { get; set; }
    }
}
