/*
 * Immutable pairing of an enum member's name with its value as an int, used as a selectable list
 * entry.
 */
namespace UiPath.Shared.Activities.Design.Controls.Models
{
    public class EnumNode
    {
        public string Name { get; }

        public int Item { get; }

        public EnumNode(string name, int item)
        {
            Name = name;
            Item = item;
        }
    }
}
