namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Indicate the type (source) if element
    /// </summary>
    public enum ElementTypeSource
    {
        /// <summary>
        /// None is the default; the other values say where an element came from: DOM structure,
        /// computer vision, a manual definition or a framework.
        /// </summary>
        None,

        /// <summary>
        /// DOM
        /// </summary>
        DOM,

        /// <summary>
        /// LABEL FOR
        /// </summary>
        DOMLabelFor,

        /// <summary>
        /// PARENT
        /// </summary>
        DOMParent,

        /// <summary>
        /// DOM LABEL PARENT
        /// </summary>
        DOMLabelParent,

        /// <summary>
        /// DOM SIBLING
        /// </summary>
        DOMSibling,

        /// <summary>
        /// Based on the DOM features
        /// </summary>
        DOMFeatures,

        /// <summary>
        /// CV
        /// </summary>
        CV,

        /// <summary>
        /// Manual define Element
        /// </summary>
        ElementDefinition,

        /// <summary>
        /// Framework based
        /// </summary>
        Framework
    }
}
