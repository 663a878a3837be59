using System.Collections.Generic;

namespace UiPath.TestCaseGenerator.Models
{
    /// <summary>
    /// The user's rules for one variable, at most one of each kind, with the rule's data.
    /// </summary>
    public class SmtAdvancedRequest
    {
        public Dictionary<SmtAdvancedRequestType, object> Requests { get; } = new Dictionary<SmtAdvancedRequestType, object>();
    }

    public enum SmtAdvancedRequestType
    {
        None,
        Regex
    }
}
