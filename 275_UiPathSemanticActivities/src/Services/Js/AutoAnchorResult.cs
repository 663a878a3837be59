namespace UiPath.Semantic.Activities.Services.Js
{
    /// <summary>
    /// What the auto-anchor script found for a node: the attribute that names it and its value,
    /// whether that value comes from a label element, the node's placeholder text, and the id of
    /// the iframe that holds the label (empty for the main page).
    /// </summary>
    internal class AutoAnchorResult
    {
        public string Attribute { get; set; }
        public string Value { get; set; }
        public bool IsLabel { get; set; }
        public string Placeholder { get; set; }
        public string IFrameId { get; set; }
    }
}
