using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/shared", "ActiproSoftware.Windows.Controls")]

namespace ActiproSoftware.Windows.Controls
{
    /// <summary>An expander whose content opens and closes (the stand-in shows it without animation).</summary>
    public class AnimatedExpander : Expander
    {
    }
}
