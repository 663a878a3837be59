namespace UiPath.MobileAutomation.Logger
{
    /// <summary>
    /// Holds the id of the logged action that the current calls belong to.
    /// </summary>
    public interface IMessageIdStorage
    {
        string GetId();

        void SetId(string id);
    }
}
