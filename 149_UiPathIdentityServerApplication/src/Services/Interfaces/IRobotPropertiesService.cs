/*
 * Declares operations for RobotProperties tied to a client id: create, delete a set, and lookup
 * either from an IdentityServer4 ClientSecret entity or from a raw secret value plus client id.
 */
using IdentityServer4.EntityFramework.Entities;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IRobotPropertiesService
    {
        Task<RobotProperties> CreateAsync(string clientId, RobotProperties robotProperties);

        Task<bool> DeleteAsync(string clientId, IEnumerable<RobotProperties> robotProperties);

        Task<RobotProperties> GetAsync(ClientSecret clientSecret);

        Task<RobotProperties> GetAsync(string clientSecretValue, string clientId);
    }
}
