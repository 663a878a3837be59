/*
 * Groups the consent tokens held for one username. The list starts empty, so callers can add to it
 * without a null check, and AddToken skips null tokens.
 */
using System.Collections.Generic;

namespace UiPath.BrowserInvocation.Shared.Model
{
    public class UserConsentToken
    {
        public UserConsentToken(string username)
        {
            Username = username;
            Tokens = new List<ConsentToken>();
        }

        public string Username { get; private set; }

        public List<ConsentToken> Tokens { get; private set; }

        public void AddToken(ConsentToken token)
        {
            if (token != null)
                Tokens.Add(token);
        }
    }
}
