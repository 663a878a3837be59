/*
 * Translates between entity subtype names and solution subtype names through a single table, in
 * both directions. Any name not in the table, and any null or empty name, is returned unchanged.
 */
namespace UiPath.Solutions.Core.Abstractions;

public static class ResourceSubtypeMapper
{
    /// <summary>
    /// Keys use the default case-sensitive comparer. Every value is distinct even without case, so
    /// the reverse scan finds at most one match.
    /// </summary>
    private static readonly Dictionary<string, string> _solutionsSubtypesMap = new()
    {
        {"Text", "stringAsset"},
        {"Integer", "integerAsset"},
        {"Bool", "booleanAsset"},
        {"Credential", "credentialAsset"},
        {"Secret", "secretAsset"},
        {"Amazon", "amazonBucket"},
        {"Azure", "azureBucket"},
        {"Orchestrator", "orchestratorBucket"},

        {"Time", "timeTrigger"},
        {"Queue", "queueTrigger"},
        {"Event", "connectedEventTrigger"},

        {"Process", "process"},
        {"ProcessOrchestration", "processOrchestration"},
        {"WebApp", "webApp"},
        {"Agent", "agent"},
        {"TestAutomationProcess", "testAutomationProcess"},
        {"Api", "api"},
        {"McpServer", "mcpserver"}
    };

    /// <summary>
    /// The forward lookup is case-sensitive, so "Queue" gives "queueTrigger" but "queue" is
    /// returned unchanged.
    /// </summary>
    public static string MapResourceToSolutionSubtype(string entitySubtype)
    {
        if (string.IsNullOrEmpty(entitySubtype))
            return entitySubtype;

        if (_solutionsSubtypesMap.TryGetValue(entitySubtype, out var mappedSubtype))
            return mappedSubtype;

        return entitySubtype;
    }

    /// <summary>
    /// The reverse lookup is a linear scan that ignores case, so "QUEUETRIGGER" gives "Queue".
    /// </summary>
    public static string MapSolutionToResourceSubtype(string solutionSubtype)
    {
        if (string.IsNullOrEmpty(solutionSubtype))
            return solutionSubtype;

        foreach (var (key, value) in _solutionsSubtypesMap)
        {
            if (string.Equals(value, solutionSubtype, StringComparison.OrdinalIgnoreCase))
                return key;
        }

        return solutionSubtype;
    }
}
