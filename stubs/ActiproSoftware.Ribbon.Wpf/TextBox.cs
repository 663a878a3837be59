// Stand-in for the ribbon library's text box: a plain WPF text box (part 396's name fields).
namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
    }
}
