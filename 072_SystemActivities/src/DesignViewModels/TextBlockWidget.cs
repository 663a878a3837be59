/*
 * Text block widget tagged TextBlock, with layout flags and string-valued level and link underline
 * settings.
 */
namespace System.Activities.DesignViewModels
{
    public class TextBlockWidget : DefaultWidget
    {
        public TextBlockWidget()
        {
            Type = "TextBlock";
        }

        public bool Center { get; set; }
        public bool Multiline { get; set; }
        public string Level { get; set; }
        public string LinkUnderline { get; set; }
    }
}
