using System.Drawing;
using System.Windows.Forms;
using UiPath.ClipboardAI.Properties;

namespace UiPath.ClipboardAI.Behaviors;

/// <summary>
/// The program's icon in the notification area. A double click shows the window; its menu signs
/// in and out, opens the settings and exits, and in debug mode also copies the debug information
/// and opens the logs. The tray window behaviour answers each of these requests.
/// </summary>
internal sealed class TrayNotifyIcon : IDisposable
{
    private readonly NotifyIcon _notifyIcon;

    public TrayNotifyIcon(bool isDebugModeEnabled)
    {
        var menu = new ContextMenuStrip();
        menu.Items.Add(UiPath_ClipboardAI.Login, null, (_, e) => Login?.Invoke(this, e));
        menu.Items.Add(UiPath_ClipboardAI.SignOut, null, (_, e) => Logout?.Invoke(this, e));
        menu.Items.Add(UiPath_ClipboardAI.Settings, null, (_, e) => ShowSettings?.Invoke(this, e));
        if (isDebugModeEnabled)
        {
            menu.Items.Add("Copy debug info", null, (_, e) => CopyDebugInfo?.Invoke(this, e));
            menu.Items.Add("Open logs", null, (_, e) => OpenLogs?.Invoke(this, e));
        }

        menu.Items.Add(new ToolStripSeparator());
        menu.Items.Add("Exit", null, (_, e) => Exit?.Invoke(this, e));
        _notifyIcon = new NotifyIcon { ContextMenuStrip = menu };
        _notifyIcon.DoubleClick += (_, e) => Show?.Invoke(this, e);
    }

    public event EventHandler? Show;
    public event EventHandler? Login;
    public event EventHandler? Logout;
    public event EventHandler? ShowSettings;
    public event EventHandler? CopyDebugInfo;
    public event EventHandler? OpenLogs;
    public event EventHandler? Exit;

    public bool Visible
    {
        get => _notifyIcon.Visible;
        set => _notifyIcon.Visible = value;
    }

    /// <summary>
    /// The tooltip; the notification area takes at most 63 characters.
    /// </summary>
    public string Text
    {
        get => _notifyIcon.Text;
        set => _notifyIcon.Text = value != null && value.Length > 63 ? value.Substring(0, 63) : value;
    }

    public Icon? Icon
    {
        get => _notifyIcon.Icon;
        set => _notifyIcon.Icon = value;
    }

    public void Dispose()
    {
        _notifyIcon.ContextMenuStrip?.Dispose();
        _notifyIcon.Dispose();
    }
}
