// Stand-in for the ribbon library's window: a plain WPF window.
using System.Windows;

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class RibbonWindow : Window
    {
    }
}
