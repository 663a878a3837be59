namespace UiPath.Studio.Contracts.Interfaces
{
    /// <summary>
    /// A template that can be marked as made by the user (rather than shipped with the studio).
    /// </summary>
    public interface IEditTemplateUserFlag
    {
        bool IsUserDefined { get; set; }
    }
}
