using System;

namespace UiPath.Studio.ObjectBrowser.ActivitiesApi
{
    /// <summary>
    /// What an activity asks to add to the object library (its type, contents and preview images), and, once the
    /// add dialog is accepted, where and under which name the object was put. Passed across the application
    /// domain, so serializable.
    /// </summary>
    [Serializable]
    public class ObjectCreateCriteria
    {
        /// <summary>"Screen" or "Element".</summary>
        public string Type { get; set; }

        public string TaxonomyType { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>The content names that the object is to hold.</summary>
        public string[] Content { get; set; }

        public byte[][] Images { get; set; }

        /// <summary>The parent chosen in the dialog.</summary>
        public string ParentRef { get; set; }

        /// <summary>The existing object chosen to be overridden, if any.</summary>
        public string ObjectRef { get; set; }
    }
}
