namespace UiPath.Studio.Contracts.Governance
{
    /// <summary>
    /// A setting that a governance policy may lock; AllowEdit is false while the policy forbids
    /// changing it.
    /// </summary>
    public interface IGovernedValue
    {
        bool AllowEdit { get; }
    }

    /// <summary>
    /// The value in force: the policy's while it governs the setting, else the user's own.
    /// </summary>
    public interface IGovernedValue<T> : IGovernedValue
    {
        T Value { get; set; }
    }
}
