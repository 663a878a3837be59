namespace UiPath.Studio.TMHApi.Authentication
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Signs the user in to the test manager at a base address (the plug-in implements it with its sign-in dialog).
    /// </summary>
    public interface IAuthenticationService
    {
        /// <summary>The credentials of the last sign-in; null before one succeeded.</summary>
        IAuthenticationMethod AuthenticationMethod { get; }

        /// <summary>True when the user signed in.</summary>
        Task<bool> Authenticate(Uri baseUri);
    }
}
