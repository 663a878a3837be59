using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>The designers' drop-down list of values (attribute names, special keys).</summary>
    public class ComboboxControl : ComboBox
    {
    }
}
