namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// An action offered to the user as a button.
    /// </summary>
    public class ButtonDescription : ActionControlDescription
    {
        public bool IsVisible { get; set; } = true;

        public string Label { get; set; }

#if NETFRAMEWORK
        public System.Windows.Media.Brush IconBrush { get; set; }
#endif
    }
}
