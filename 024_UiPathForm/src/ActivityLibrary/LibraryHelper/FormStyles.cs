using System.Linq;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.Form.ActivityLibrary.Interface;
using UiPath.Form.ActivityLibrary.Utilities;

namespace UiPath.Form.ActivityLibrary.LibraryHelper
{
    /// <summary>
    /// The built-in form themes offered to the designer (the page's theme icons); the host adds the
    /// custom themes saved for the activity.
    /// </summary>
    public class FormStyles : IFormStyles
    {
        private static readonly string[] BuiltInThemes =
        {
            Constants.DefaultFormTheme, "Cerulean", "Cosmo", "Cyborg", "Darkly", "Flatly", "Journal", "Lumen", "Paper",
            "Readable", "Sandstone", "Simplex", "Slate", "Spacelab", "Superhero", "United", "Yeti"
        };

        public FormStyle GetDesignerStyles(string activity)
        {
            return new FormStyle
            {
                Themes = BuiltInThemes.Select(name => new FormTheme { Name = name }).ToList()
            };
        }
    }
}
