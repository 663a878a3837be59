/*
 * Keeps in-memory lists of accepted and rejected consents and answers lookups by domain and code.
 * Adding never removes duplicates or clears the other list, so one pair can be both accepted and
 * rejected.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.RobotJS.Shared.Interfaces;

namespace UiPath.RobotJS.Shared.Implementation;

public sealed class TokenRegistry : ITokenRegistry
{
    private readonly IList<ConsentToken> _acceptedTokens = new List<ConsentToken>();
    private readonly IList<ConsentToken> _rejectedTokens = new List<ConsentToken>();

    public void AddAcceptedToken(ConsentToken token) => _acceptedTokens.Add(token);

    public void AddRejectedToken(ConsentToken token) => _rejectedTokens.Add(token);

    /// <summary>
    /// Matching uses `IsTheSameAs`, so case is ignored and expired tokens still match.
    /// </summary>
    public bool IsAccepted(string domain, string consentCode) => _acceptedTokens.Any(t => t.IsTheSameAs(domain, consentCode));

    public bool IsRejected(string domain, string consentCode) => _rejectedTokens.Any(t => t.IsTheSameAs(domain, consentCode));
}
