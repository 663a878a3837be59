namespace UiPath.Form.ActivityLibrary.Contracts.FormOptions
{
    /// <summary>
    /// How the form's window is shown.
    /// </summary>
    public class FormWindowOptions
    {
        public bool DisableMaximizeButton { get; set; }

        public bool DisableMinimizeButton { get; set; }

        public bool StartAsMinimized { get; set; }

        /// <summary>Used only when above 0 (or the left one is).</summary>
        public int WindowPositionTop { get; set; }

        public int WindowPositionLeft { get; set; }

        /// <summary>An image file for the window's icon; the default icon when it can't be read.</summary>
        public string IconPath { get; set; }

        public bool DevTools { get; set; }
    }
}
