namespace UiPath.Studio.Governance.Models
{
    /// <summary>
    /// One setting of a category config as a policy gives it: its value (null while the policy
    /// sets none) and whether the user may still change it.
    /// </summary>
    public class GovernedParameter<T>
    {
        public T Value { get; set; }

        public bool AllowEdit { get; set; } = true;
    }

    /// <summary>
    /// A governed setting whose value is one of an enum's members.
    /// </summary>
    public class GovernedEnumParameter<T> : GovernedParameter<T>
    {
    }
}
