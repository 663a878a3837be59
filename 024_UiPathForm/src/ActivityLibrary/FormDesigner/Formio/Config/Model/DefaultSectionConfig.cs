/*
 * One built-in form.io builder section: its title, whether it starts open, and its sort weight.
 */
namespace UiPath.Form.ActivityLibrary.FormDesigner.Formio.Config.Model
{
    public class DefaultSectionConfig
    {
        public string Title { get; set; }

        public bool Default { get; set; }

        public int Weight { get; set; }
    }
}
