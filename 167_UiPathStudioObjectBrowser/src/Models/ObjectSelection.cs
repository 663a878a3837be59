using System;

namespace UiPath.Studio.ObjectBrowser.Models
{
    /// <summary>
    /// A way to pick (indicate) or record objects that an activities package registered, as the object browser lists it.
    /// </summary>
    [Serializable]
    public class ObjectSelection
    {
        /// <summary>The name the selection is registered under (and that objects refer to it by).</summary>
        public string SelectionName { get; set; }

        public string DisplayName { get; set; }

        public string RecordDisplayName { get; set; }

        public bool HasIndicate { get; set; }

        public bool HasRecorder { get; set; }
    }
}
