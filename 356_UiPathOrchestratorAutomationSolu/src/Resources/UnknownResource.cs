namespace UiPath.Orchestrator.AutomationSolutions.Core.Resources;

/// <summary>
/// Stands for a requested resource that no export handler resolved; it keeps the identifier's
/// kind and key.
/// </summary>
public class UnknownResource : ISolutionResource
{
    public UnknownResource(ResourceIdentifier identifier)
    {
        Kind = identifier.Kind;
        Key = identifier.Key;
    }

    public Kind Kind { get; }

    public string Key { get; }
}
