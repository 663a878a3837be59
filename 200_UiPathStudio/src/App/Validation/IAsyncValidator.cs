namespace UiPath.Studio.App.Validation
{
    /// <summary>
    /// The validator that a dialog hands to its rules for checks that take time (the migration dialog's
    /// name and folder rules); the rules here check at once and need none of its members.
    /// </summary>
    public interface IAsyncValidator
    {
    }
}
