/*
 * Holds a token string and reports it usable only while UTC now precedes its threshold.
 */
using System;

namespace UiPath.Oidc.ClientCredentials;

public sealed class AccessToken(string value, DateTime expirationTreshold)
{
    public string Value { get; } = value;
    private DateTime ExpirationTreshold { get; } = expirationTreshold;
    public bool IsNotExpired => DateTime.UtcNow < ExpirationTreshold;
}
