/*
 * Holds a process-wide singleton, created by Init, with two in-memory lists of consent tokens for
 * the current Windows user: one for approved codes and one for rejected codes, each tied to a
 * domain. IsApproved and IsRejected look for an entry whose domain and non-empty code both match,
 * ignoring case. On a match they clear that code, so a code succeeds only once. Init must run
 * before Instance is used.
 */
using System;
using System.Linq;
using System.Security.Principal;
using UiPath.BrowserInvocation.RobotAPI.Listener.Interfaces;
using UiPath.BrowserInvocation.Shared.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.RobotAPI.Listener.Impl
{
    public sealed class TokenRegistry : ITokenRegistry
    {
        private readonly IAuthenticationScheme _authenticationScheme;
        private readonly UserConsentToken _userConsentToken;
        private readonly UserConsentToken _userRejectedToken;
        /// <summary>
        /// Guards only singleton creation, not the token lists.
        /// </summary>
        private static readonly object _lock = new object();
        public static TokenRegistry Instance { get; private set; }

        /// <summary>
        /// Not public, so instances come only through Init; both lists are keyed by the lower-cased
        /// user name.
        /// </summary>
        TokenRegistry(IAuthenticationScheme authenticationScheme)
        {
            var username = WindowsIdentity.GetCurrent().Name.ToLower();
            _userConsentToken = new UserConsentToken(username);
            _userRejectedToken=new UserConsentToken(username);
            _authenticationScheme = authenticationScheme;
        }
        public static void Init(IAuthenticationScheme authenticationScheme)
        {
            lock (_lock)
            {
                // The first call wins; later Init calls and their schemes are ignored.
                if (Instance == null)
                {
                    Instance = new TokenRegistry(authenticationScheme);
                }
            }
        }

        public void AddConsentToken(ConsentToken token)
        {
            _userConsentToken.AddToken(token);
        }

        public bool IsApproved(string consentCode, string domain)
        {
            var foundToken = _userConsentToken.Tokens.FirstOrDefault(t => string.Equals(t.Domain, domain, StringComparison.InvariantCultureIgnoreCase)
                                                                          && !string.IsNullOrEmpty(t.ConsentCode)
                                                                          && string.Equals(t.ConsentCode, consentCode, StringComparison.InvariantCultureIgnoreCase));
            var isApproved = (foundToken != null);
            if (isApproved)
            {
                // Clearing the code makes the approval single-use while keeping the entry in the
                // list.
                foundToken.ConsentCode = string.Empty;
                Log.Trace<TokenRegistry>($"{nameof(IsApproved)} - Approved - {isApproved}");
            }
            return isApproved;

        }

        public void AddRejectedToken(ConsentToken token)
        {
            _userRejectedToken.AddToken(token);
        }

        public bool IsRejected(string consentCode, string domain)
        {
            // Uses the same matching as IsApproved, including clearing the code, so a rejection
            // code yields 403 only once.
            var foundToken = _userRejectedToken.Tokens.FirstOrDefault(t => string.Equals(t.Domain, domain, StringComparison.InvariantCultureIgnoreCase)
                                                                          && !string.IsNullOrEmpty(t.ConsentCode)
                                                                          && string.Equals(t.ConsentCode, consentCode, StringComparison.InvariantCultureIgnoreCase));
            if (foundToken != null)
            {
                foundToken.ConsentCode = string.Empty;
            }
            return foundToken != null;
        }
    }
}
