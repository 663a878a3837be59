/*
 * Asynchronously makes sure authentication is in place for the given URI.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IEnsureAuthenticationService
    {
        Task EnsureAuthentication(string uri);
    }
}
