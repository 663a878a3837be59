/*
 * Groups general, web and DOM extractor settings, each starting as a new default instance.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class Config 
    {
        public GeneralSettings Settings { get; set; } = new GeneralSettings();
        public WebConfig Web { get; set; } = new WebConfig();
        public DOMSettings DOMExtractor { get; set; } = new DOMSettings();
    }
}
