/*
 * Options shared by all components; Theme defaults to the lower-cased name of
 * FormButtonTheme.primary, giving primary.
 */
using System;
using UiPath.Form.ActivityLibrary.Contracts;

namespace UiPath.Form.ActivityLibrary.FormComponent
{
    public class FormComponentOptions
    {
        public string CallingActivity { get; set; }
        public string Theme { get; set; } = Enum.GetName(typeof(FormButtonTheme), FormButtonTheme.primary).ToLower();
    }
}
