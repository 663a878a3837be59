// Stand-in for the commercial docking library's tool window: a content control that a docked panel sits in (no
// docking host, layout or persistence).
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Docking
{
    /// <summary>A window of the docking layout that holds one tool panel.</summary>
    public class ToolWindow : ContentControl
    {
    }
}
