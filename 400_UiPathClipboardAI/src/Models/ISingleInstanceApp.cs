using System.Windows;

namespace UiPath.ClipboardAI.Models;

internal interface ISingleInstanceApp
{
    /// <summary>
    /// Event that is raised when app exits
    /// </summary>
    event ExitEventHandler Exit;

    /// <summary>
    /// Returns true if there is a running app
    /// </summary>
    bool IsRunning { get; }

    /// <summary>
    /// Activates the running app that is already loaded
    /// </summary>
    void ToForeground();

    /// <summary>
    /// Force exits the app
    /// </summary>
    void ForceExit();

    /// <summary>
    /// Handles command line string
    /// </summary>
    void HandleCommandLine(string[] args);

    /// <summary>
    /// Sends an exception to the running app.
    /// </summary>
    void SendException(Exception ex);

    /// <summary>
    /// Tray icon visibility and UI enabling, as seen by the single instance app.
    /// </summary>
    void HideTrayIcon();

    void ShowTrayIcon();

    bool EnableUI();
}
