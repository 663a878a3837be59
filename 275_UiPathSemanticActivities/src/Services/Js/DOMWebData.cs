/*
 * Reply of SemanticExtractDataAsync: page context plus the extracted element records.
 */
namespace UiPath.Semantic.Activities.Services.Js
{
    internal class DOMWebData
    {
        public WebContextData WebContext { get; set; }
        public WebElementData[] Elements { get; set; }
    }
}
