/*
 * Creates authentication sessions on demand through an injected factory, so each CreateSession
 * call returns whatever that factory produces.
 */
using System;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class AuthenticationService : IAuthenticationService
    {
        private readonly Func<IAuthenticationSession> _sessionFactory;

        public AuthenticationService(Func<IAuthenticationSession> sessionFactory)
        {
            _sessionFactory = sessionFactory;
        }

        public IAuthenticationSession CreateSession()
        {
            return _sessionFactory.Invoke();
        }
    }
}
