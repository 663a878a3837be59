/*
 * Keeps in-memory, per-user state for port discovery: one port number per lowercased username,
 * plus two token sets per user, one for consent tokens that were associated and one for tokens
 * that were rejected. RegisterPort creates a user's entries in all three dictionaries the first
 * time that user is seen. AssociateToken and RejectToken add to those sets only for users who have
 * already registered and silently drop the rest. Consent-code lookups scan every user's tokens,
 * comparing code and domain case-insensitively, and turn the matching user back into a port
 * through GetPort.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.BrowserInvocation.PortDiscoveryService.Interfaces;
using UiPath.BrowserInvocation.Shared.Model;
using UiPath.BrowserInvocation.Shared.Utilities;

namespace UiPath.BrowserInvocation.PortDiscoveryService.Impl
{
    public sealed class PortRegistry : IPortRegistry
    {
        /// <summary>
        /// The one shared instance, built by the static constructor; the private constructor keeps
        /// other code from creating a second registry.
        /// </summary>
        public static PortRegistry Instance { get; }
        private Dictionary<string, int> UserPortRegistry { get; } = new Dictionary<string, int>();
        private Dictionary<string, UserConsentToken> UserConsentTokenRegistry { get; } = new Dictionary<string, UserConsentToken>();
        private Dictionary<string, UserConsentToken> RejectedTokenRegistry { get; } = new Dictionary<string, UserConsentToken>();
        static PortRegistry() => Instance = new PortRegistry();
        private PortRegistry()
        {

        }
        public void AssociateToken(string username, ConsentToken token)
        {
            // Usernames are lowercased before every lookup, so "Alice" and "alice" share one
            // entry.
            username = username.ToLower();
            // A user with no registered port has no token set, so the token is dropped without
            // error.
            if (UserConsentTokenRegistry.ContainsKey(username))
            {
                UserConsentTokenRegistry[username].AddToken(token);
            }
        }
        public int GetPort(string username)
        {
            // Zero means "no port"; callers test the result against default(int).
            var portNumber = 0;
            if (!string.IsNullOrEmpty(username))
            {
                // TryGetValue leaves portNumber at 0 when the user is unknown.
                UserPortRegistry.TryGetValue(username.ToLower(), out portNumber);
            }
            Log.Trace<PortRegistry>($"Username present:{!string.IsNullOrEmpty(username)}, portNumber present: {portNumber != default(int)}");
            return portNumber;
        }
        public void RegisterPort(string username, int portNumber)
        {
            username = username.ToLower();
            // Registering again only replaces the port; tokens already collected for the user are
            // kept.
            if (UserPortRegistry.ContainsKey(username))
            {
                UserPortRegistry[username] = portNumber;
            }
            else
            {
                UserPortRegistry.Add(username, portNumber);
                // The token sets exist only from this point, which is why associating or rejecting
                // a token needs an earlier RegisterPort.
                UserConsentTokenRegistry.Add(username, new UserConsentToken(username));
                RejectedTokenRegistry.Add(username, new UserConsentToken(username));
            }
            Log.Information<PortRegistry>("Port registered successfully");
        }
        public int GetPortWithConsentCode(string consentCode, string domain)
        {
            // Returns the first user holding a matching code and domain pair; if two users hold
            // the same pair, dictionary enumeration order decides which one wins.
            var user = UserConsentTokenRegistry.Values
                .FirstOrDefault(u => u.Tokens.Any(t =>
                        string.Equals(t.ConsentCode, consentCode, StringComparison.InvariantCultureIgnoreCase) &&
                        string.Equals(t.Domain, domain, StringComparison.InvariantCultureIgnoreCase)));
            Log.Trace<PortRegistry>($"{nameof(GetPortWithConsentCode)} - Consent code:{consentCode}, domain : {domain}, Exists : {user != null}");
            // No match gives a null username, which GetPort turns into 0.
            return GetPort(user?.Username);
        }
        public void RejectToken(string username, ConsentToken rejectedToken)
        {
            username = username.ToLower();
            if (RejectedTokenRegistry.ContainsKey(username))
            {
                RejectedTokenRegistry[username].AddToken(rejectedToken);
            }
        }
        public bool IsRejectedToken(string rejectedToken, string domain)
        {
            var user = RejectedTokenRegistry.Values
                .FirstOrDefault(u => u.Tokens.Any(t =>
                        string.Equals(t.ConsentCode, rejectedToken, StringComparison.InvariantCultureIgnoreCase) &&
                        string.Equals(t.Domain, domain, StringComparison.InvariantCultureIgnoreCase)));
            // Counts as rejected only when the matching user also has an entry in the port
            // registry.
            var isRejectedToken = (string.IsNullOrEmpty(user?.Username) == false && UserPortRegistry.ContainsKey(user?.Username));
            Log.Trace<PortRegistry>($"{nameof(IsRejectedToken)} - Rejected code:{rejectedToken}, domain : {domain}, IsRejectedToken : {isRejectedToken}");
            return isRejectedToken;
        }
    }
}
