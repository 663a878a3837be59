/*
 * Hosts the Remote Desktop ActiveX control and, outside the designer while IsTransparent is set,
 * reports hit-tests as transparent so mouse input reaches the window beneath.
 */
using System.ComponentModel;
using System.Windows.Forms;
using AxMSTSCLib;

namespace UiPath.ChildSession.Client.UI;

internal class TransparentRdc : AxMsTscAxNotSafeForScripting
{
    private static readonly bool IsDesigner = LicenseManager.UsageMode == LicenseUsageMode.Designtime;

    /// <summary>
    /// Defaults to false, so the control keeps its own mouse input until a caller sets this.
    /// </summary>
    public bool IsTransparent { get; set; }
    
    protected override void WndProc(ref Message m)
    {
        // WM_NCHITTEST
        if (m.Msg == 0x84 && !IsDesigner && IsTransparent)
        {
            // HTTRANSPARENT: let mouse input pass through to the window beneath
            m.Result = (nint) (-1);
        }
        else
        {
            base.WndProc(ref m);
        }
    }
}
