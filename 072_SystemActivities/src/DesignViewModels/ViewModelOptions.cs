/*
 * Immutable options record whose flags are set with init; Default is a shared instance with every
 * flag false.
 */
namespace System.Activities.DesignViewModels;

public record ViewModelOptions
{
    public static readonly ViewModelOptions Default = new ViewModelOptions();

    public bool IsScopeDependent { get; init; }
    public bool HasOwnCustomTypeManagement { get; init; }
    internal bool NoCache { get; init; }
    internal bool IsAppsModelDependent { get; init; }
}
