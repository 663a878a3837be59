using System;

namespace UiPath.Orchestrator.Security.IdentityProvider
{
    /// <summary>
    /// A token could not be issued.
    /// </summary>
    public class TokenIssuerException : Exception
    {
        public TokenIssuerException(string message) : base(message)
        {
        }
    }
}
