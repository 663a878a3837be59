using System.Collections.Generic;

namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// The themes offered to the form designer and the one used when a form names none.
    /// </summary>
    public class FormStyle
    {
        public List<FormTheme> Themes { get; set; } = new List<FormTheme>();

        public FormTheme DefaultTheme { get; set; }
    }
}
