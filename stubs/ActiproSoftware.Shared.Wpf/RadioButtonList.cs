// Stand-in for the radio button list: a list whose one selected item is its value.
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls
{
    public class RadioButtonList : ListBox
    {
        public RadioButtonList()
        {
            SelectionMode = SelectionMode.Single;
        }
    }
}
