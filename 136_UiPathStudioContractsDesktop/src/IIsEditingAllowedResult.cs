namespace UiPath.Studio.Contracts.Desktop
{
    public interface IIsEditingAllowedResult
    {
        ActionControlDescription BeginEditControlDescription { get; }
        /// <summary>
        /// When this is false, Reason is meant to explain why.
        /// </summary>
        bool IsEditingAllowed { get; }
        string Reason { get; }
    }
}
