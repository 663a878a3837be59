namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Describes an action offered to the user (a menu entry or button): its text and whether it
    /// can be used now.
    /// </summary>
    public class ActionControlDescription : ControlDescription
    {
        public string Text { get; set; }

        public ICommandBase Command { get; set; }

        public object CommandParameter { get; set; }
    }
}
