namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// The initialized browser behind an <see cref="IBrowserControl"/>: navigation, JSON messages
    /// both ways, and new-window requests (such as a file dropped on the page).
    /// </summary>
    public interface ICoreBrowser : IDisposable
    {
        event EventHandler<IWebMessageReceivedEventArgs>? WebMessageReceived;

        event EventHandler<INewWindowRequestedEventArgs>? NewWindowRequested;

        void Navigate(string uri);

        void PostWebMessageAsJson(string webMessageAsJson);
    }

    /// <summary>A message the page posted, as JSON.</summary>
    public interface IWebMessageReceivedEventArgs
    {
        string WebMessageAsJson { get; }
    }

    /// <summary>A window the page asks to open; setting Handled keeps it from opening.</summary>
    public interface INewWindowRequestedEventArgs
    {
        string Uri { get; }

        bool Handled { get; set; }
    }
}
