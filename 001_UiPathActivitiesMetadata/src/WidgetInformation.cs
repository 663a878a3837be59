namespace UiPath.ActivitiesMetadata
{
    using System.Collections.Generic;

    /// <summary>
    /// The widget that edits a property: its type and the metadata handed to it.
    /// </summary>
    public class WidgetInformation
    {
        public string Type { get; set; }

        public Dictionary<string, string> Metadata { get; set; } = new Dictionary<string, string>();
    }
}
