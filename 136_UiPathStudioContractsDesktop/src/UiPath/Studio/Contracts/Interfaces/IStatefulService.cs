namespace UiPath.Studio.Contracts.Interfaces
{
    /// <summary>A service (such as a search location) that keeps state between uses; ClearState forgets it.</summary>
    public interface IStatefulService
    {
        void ClearState();
    }
}
