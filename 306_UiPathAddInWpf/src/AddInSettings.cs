namespace UiPath.AddIn.Wpf
{
    /// <summary>How an add-in's view is marshalled to the host (the defaults; the plug-in's callers tune nothing yet).</summary>
    public class AddInSettings
    {
    }
}
