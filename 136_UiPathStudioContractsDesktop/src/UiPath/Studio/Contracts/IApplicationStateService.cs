namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The state of the application that decides which operations are allowed now.
    /// </summary>
    public interface IApplicationStateService
    {
        /// <summary>False while the project may not be changed (for example while it runs).</summary>
        bool AllowEditOperations { get; }
    }
}
