using System;

namespace UiPath.Studio.ObjectBrowser.Models
{
    /// <summary>
    /// A type that a library element can be given (button, input, ...), with the group it is listed under.
    /// Passed across the application domain, so serializable.
    /// </summary>
    [Serializable]
    public class TaxonomyObjectType
    {
        public string Type { get; set; }

        public string DisplayName { get; set; }

        public string Group { get; set; }
    }
}
