using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.Contracts.FormOptions
{
    /// <summary>
    /// What a form is rendered with; the form page gets them as JSON.
    /// </summary>
    public class FormRenderOptions
    {
        /// <summary>The window's title; a default title when empty.</summary>
        public string FormName { get; set; }

        public int Height { get; set; }

        public int Width { get; set; }

        public bool IsReadOnly { get; set; }

        public string FormTheme { get; set; }

        public string LocalCSSFilePath { get; set; }

        /// <summary>The window closes after this long when above 0.</summary>
        public int FormTimeoutInSeconds { get; set; }

        public FormWindowOptions FormWindowOptions { get; set; }

        /// <summary>The form is loaded hidden and shown when the activities ask for it.</summary>
        public bool IsInitOnly { get; set; }

        /// <summary>The id of the process whose activities send button triggers to the form.</summary>
        public int ProcessId { get; set; }

        /// <summary>Choices of the drop-down fields, by field key.</summary>
        public IDictionary<string, object> FormDropDownList { get; set; }

        /// <summary>Parents of dependent drop-down fields, as JSON.</summary>
        public string FormDropDownParentList { get; set; }

        /// <summary>True unless set, as when a form is rendered with no options.</summary>
        public bool CloseFormOnSubmit { get; set; } = true;

        public bool EnableAccessibility { get; set; }

        public bool DisableSanitize { get; set; }

        public bool RunDoBlockFirst { get; set; }

        /// <summary>The form's activity has child activities that run on each submission.</summary>
        public bool hasChildActivities { get; set; }
    }
}
