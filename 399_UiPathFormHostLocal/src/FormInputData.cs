/*
 * Carries three JSON strings of form input, each freely settable.
 */
namespace UiPath.Form.Host.Local
{
    public class FormInputData
    {
        public string InputDataJson { get; set; }

        public string InputDropdownJson { get; set; }

        public string InputDropdownParentListJson { get; set; }
    }
}
