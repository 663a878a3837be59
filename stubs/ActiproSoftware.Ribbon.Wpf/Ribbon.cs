// Stand-in for the ribbon itself: a plain control that holds the quick access toolbar's items
// (buttons shown above the tabs) and says whether the toolbar's customize button shows; and the
// ribbon's text box, a plain WPF text box; and the product information its licence check names. The XAML namespace of
// the ribbon maps to these.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon")]
[assembly: XmlnsDefinition("http://schemas.actiprosoftware.com/winfx/xaml/ribbon", "ActiproSoftware.Windows.Controls.Ribbon.Controls")]

namespace ActiproSoftware.Windows.Controls.Ribbon
{
    public class Ribbon : Control
    {
        public ObservableCollection<UIElement> QuickAccessToolBarItems { get; } = new ObservableCollection<UIElement>();

        public bool IsQuickAccessToolBarCustomizeButtonVisible { get; set; } = true;
    }
}

namespace ActiproSoftware.Windows.Controls.Ribbon.Controls
{
    public class TextBox : System.Windows.Controls.TextBox
    {
    }

    /// <summary>The ribbon's combo box: a plain combo box.</summary>
    public class ComboBox : System.Windows.Controls.ComboBox
    {
    }

    /// <summary>The ribbon's button: a plain button.</summary>
    public class Button : System.Windows.Controls.Button
    {
    }
}

namespace ActiproSoftware.Products.Ribbon
{
    /// <summary>The product information of the ribbon library that its licence is checked for.</summary>
    public sealed class AssemblyInfo
    {
        private AssemblyInfo()
        {
        }

        public static AssemblyInfo Instance { get; } = new AssemblyInfo();

        public string ProductName => "Ribbon";
    }
}
