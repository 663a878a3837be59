/*
 * Holds a domain consent with a local-time expiry that is set as a number of days from now.
 * `ConsentCode` is kept out of JSON, while `Domain`, `Expiry` and the computed `DaysToExpiration`
 * are written out.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.RobotJS.Shared;

public class ConsentToken
{
    public string Domain { get; set; }
    public DateTime Expiry { get; set; }
    [JsonIgnore]
    public string ConsentCode { get; }

    [JsonConstructor]
    public ConsentToken(string domain, string consentCode, int daysToExpiration)
    {
        Domain      = domain;
        ConsentCode = consentCode;

        // The expiry is always counted from the current local time, not from any earlier expiry.
        Refresh(daysToExpiration);
    }

    public ConsentToken(string domain, int daysToExpiration) : this(domain, string.Empty, daysToExpiration)
    {
    }

    public void Refresh(int daysToExpiration) =>
        Expiry = DateTime.Now.AddDays(daysToExpiration);

    /// <summary>
    /// Both fields are compared case-insensitively, and expiry is not checked here.
    /// </summary>
    public bool IsTheSameAs(string domain, string consentCode) =>
        Domain.Equals(domain, StringComparison.OrdinalIgnoreCase) &&
        ConsentCode.Equals(consentCode, StringComparison.OrdinalIgnoreCase);

    public bool IsValidForDomain(string domain) =>
        Domain.Equals(domain, StringComparison.OrdinalIgnoreCase) && DateTime.Now < Expiry;

    /// <summary>
    /// This counts calendar days and ignores the time of day. For example, at 23:00 an expiry of
    /// tomorrow 09:00 gives 1.
    /// </summary>
    public int DaysToExpiration => (Expiry.Date - DateTime.Now.Date).Days;
}
