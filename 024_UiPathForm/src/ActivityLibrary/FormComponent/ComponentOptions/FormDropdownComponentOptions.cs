/*
 * Dropdown options; DropDownComponent reads the hidden-field key and the parent key to build its
 * conditional value logic.
 */
namespace UiPath.Form.ActivityLibrary.FormComponent.ComponentOptions
{
    public class FormDropdownComponentOptions : FormComponentOptions
    {
        public bool IsDropdown { get; set; }
        public bool IsChildDropdown { get; set; }
        public string ParentDropdownKey { get; set; }
        public string HiddenFieldDropdownKey { get; set; }
    }
}
