namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// A button the designer adds to a new form: its label, the value a click submits, its theme
    /// and whether it stays enabled while the form is invalid.
    /// </summary>
    public class FormAutoButton
    {
        public string DisplayLabel { get; set; }

        public string ActionValue { get; set; }

        public FormButtonTheme Theme { get; set; }

        public bool IsAlwaysEnabled { get; set; }
    }
}
