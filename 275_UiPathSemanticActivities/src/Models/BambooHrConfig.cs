/*
 * Supplies a default tag, class names and a value attribute for dropdowns, each replaceable at
 * initialization; BambooHrConfig creates one with these defaults.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class BambooHrDropdownConfig
    {
        public string Tag { get; init; } = "DIV";
        public string Class { get; init; } = "fab-SelectToggle";
        public string SelectedClass { get; init; } = "fab-SelectToggle--clearable";
        public string ValueAttr { get; init; } = "aria-label";

    }
    internal class BambooHrConfig
    {
        public BambooHrDropdownConfig DropDowns { get; init; } = new BambooHrDropdownConfig();
    }

}
