/*
 * Authenticates against a base URI by starting an authentication dialog and showing it modally.
 * The dialog's authentication method is kept only when the dialog returns true, and that result is
 * wrapped in an already completed task.
 */
using System;
using System.Threading.Tasks;
using UiPath.Studio.TMHApi.Authentication;
using UiPath.Studio.Plugin.TMH.Authentication;

namespace UiPath.Studio.Plugin.TMH.Services
{
    public class AuthenticationService : IAuthenticationService
    {
        public IAuthenticationMethod AuthenticationMethod { get; set; }

        public Task<bool> Authenticate(Uri baseUri)
        {
            var authenticationDialog = new AuthenticationDialog(baseUri);
            authenticationDialog.StartAuthentication();
            // A null dialog result counts as false, which leaves AuthenticationMethod unchanged.
            var result = authenticationDialog.ShowDialog().GetValueOrDefault();
            if (result)
            {
                AuthenticationMethod = authenticationDialog.AuthenticationMethod;
            }
            
            return Task.FromResult(result);
        }
    }
}
