using System.Collections.Generic;
using System.Threading.Tasks;
using IdentityServer4.EntityFramework.Entities;

namespace UiPath.IdentityServer.Application.Services.Interfaces
{
    public interface IClientService
    {
        Task<Client> CreateAsync(Client client);

        Task<IEnumerable<Client>> GetAllAsync();

        Task<Client> GetAsync(string clientId);

        Task<bool> DeleteAsync(string clientId);

        Task<bool> ClientContainsPropertyAsync(string clientId, string propertyKey);

        Task<Client> UpdateAsync(string oldClientId, Client client);

        Task<ClientSecret> AddClientSecretAsync(string clientId, ClientSecret clientSecret);

        Task<bool> DeleteClientSecretsAsync(string clientId, IEnumerable<ClientSecret> clientSecrets);
    }
}
