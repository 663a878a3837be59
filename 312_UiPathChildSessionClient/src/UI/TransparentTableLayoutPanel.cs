using System.ComponentModel;
using System.Windows.Forms;

namespace UiPath.ChildSession.Client.UI;

internal class TransparentTableLayoutPanel : TableLayoutPanel
{
    /// <summary>
    /// Evaluated once at type load, so the designer keeps normal hit testing and cells stay
    /// selectable there.
    /// </summary>
    private static readonly bool IsDesigner = LicenseManager.UsageMode == LicenseUsageMode.Designtime;
    
    protected override void WndProc(ref Message m)
    {
        // WM_NCHITTEST
        if (m.Msg == 0x84 && !IsDesigner)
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
