/*
 * Page context from extraction, holding only the browser locale string.
 */
namespace UiPath.Semantic.Activities.Services.Js
{
    internal class WebContextData
    {
        public string BrowserLocale { get; set; }
    }
}
