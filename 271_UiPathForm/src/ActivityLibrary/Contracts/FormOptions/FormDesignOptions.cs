namespace UiPath.Form.ActivityLibrary.Contracts.FormOptions
{
    /// <summary>
    /// What the form designer is opened with.
    /// </summary>
    public class FormDesignOptions
    {
        /// <summary>The activity that opens the designer, e.g. "Callout".</summary>
        public string CallingActivity { get; set; }

        /// <summary>The host's theme (light or dark), which colours the designer's title bar.</summary>
        public string StudioTheme { get; set; }

        /// <summary>The form's theme, as JSON.</summary>
        public string FormTheme { get; set; }

        public int? FormHeight { get; set; }

        public int? FormWidth { get; set; }

        public string LocalCSSFilePath { get; set; }

        /// <summary>The controls the designer's palette shows; null for the default list.</summary>
        public System.Collections.Generic.IList<FormControls> VisibleFormControls { get; set; }

        /// <summary>The buttons a new form gets in place of the default submit button.</summary>
        public System.Collections.Generic.List<FormAutoButton> FormAutoButtons { get; set; }
    }
}
