namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// A service that the designer registers and hands to the activities' view models.
    /// </summary>
    public interface IServiceBase
    {
    }
}
