namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Builds check-in arguments from all changes; passing null args uses defaults.
    /// </summary>
    public interface ICheckInArgsFactory
    {
        /// <summary>
        /// Generates the arguments for a check in command.
        /// </summary>
        /// <param name="allChanges">All the changes, whether they're to be included or not.</param>
        /// <param name="args">Any pre-authored arguments.</param>
        /// <returns>The check-in arguments.</returns>
        /// <exception cref="NoChangesException">Thrown if no changes are to be included or were supplied and the options did not indicate an ignore of that fact.</exception>
        ICheckInArgs Create(IChange[] allChanges, ICheckInCommandArgs args = null);
    }
}
