/*
 * Links a user name to a list of domain consents. This is the object that `ConsentTokenHelpers`
 * encrypts and stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UiPath.RobotJS.Shared;

public class UserConsentToken
{
    public string UserName { get; }

    public List<ConsentToken> Tokens { get; }

    /// <summary>
    /// `Tokens` has no setter, so deserialization fills the list created here.
    /// </summary>
    [JsonConstructor]
    public UserConsentToken(string userName)
    {
        UserName = userName;
        Tokens = new List<ConsentToken>();
    }

    public UserConsentToken(string userName, string domain, int daysToExpiration) : this(userName)
    {
        Tokens.Add(new ConsentToken(domain, daysToExpiration));
    }

    /// <summary>
    /// Returns true only when the user name matches, ignoring case, and at least one token for the
    /// domain has not yet expired.
    /// </summary>
    public bool IsDomainAuthorized(string userName, string domain) =>
        string.Equals(UserName, userName, StringComparison.OrdinalIgnoreCase) &&
        Tokens.Any(token => token.IsValidForDomain(domain));
}
