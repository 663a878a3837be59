/*
 * Declares separate asynchronous validation for creating and for updating a DirectoryConnection;
 * neither returns a result value.
 */
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Validators.Interfaces
{
    public interface IDirectoryConnectionValidator
    {
        Task ValidateCreateAsync(DirectoryConnection connection);

        Task ValidateUpdateAsync(DirectoryConnection connection);
    }
}
