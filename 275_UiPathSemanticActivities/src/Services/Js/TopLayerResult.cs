/*
 * One entry of GetTopLayerAsync's reply, holding id, tag, role and XPath as strings.
 */
namespace UiPath.Semantic.Activities.Services.Js
{
    internal class TopLayerResult
	{
        public string Id { get; set; }
        public string Tag { get; set; }
        public string Role { get; set; }
        public string Xpath { get; set; }
	}
}
