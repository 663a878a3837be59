using System.Collections.Generic;

namespace UiPath.Common.Authorization.Abstractions;

/// <summary>
/// The authorization outcome of one request, shared by the filters that run on it.
/// </summary>
public class AuthorizationContext
{
    public bool IsAuthorized { get; set; }

    public IList<EvaluationResult> Results { get; } = new List<EvaluationResult>();
}

/// <summary>
/// Which filter authorized the request, and on what rules.
/// </summary>
public class EvaluationResult
{
    public string Name { get; set; }

    public string Details { get; set; }
}
