namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// Describes an action offered to the user (a menu entry or button): its text and whether it
    /// can be used now.
    /// </summary>
    public class ActionControlDescription
    {
        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public ICommandBase Command { get; set; }

        public object CommandParameter { get; set; }

        public string Label { get; set; }

#if NETFRAMEWORK
        public System.Windows.Media.Brush IconBrush { get; set; }
#endif
    }
}
