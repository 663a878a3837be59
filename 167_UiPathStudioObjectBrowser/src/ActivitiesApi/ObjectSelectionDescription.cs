using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Activities.Api.ObjectLibrary;

namespace UiPath.Studio.ObjectBrowser.ActivitiesApi
{
    /// <summary>
    /// An object selection that an activity package offers: how it indicates an object of the library and how
    /// it records new ones, for the object types it supports.
    /// </summary>
    public class ObjectSelectionDescription
    {
        /// <summary>The key of the selection; library objects name it in their SelectionName.</summary>
        public string SelectionName { get; set; }

        public string DisplayName { get; set; }

        public string RecordDisplayName { get; set; }

        /// <summary>The object types it applies to; none means every type.</summary>
        public IEnumerable<string> SupportedObjectTypes { get; set; }

        /// <summary>Indicates the object; null when the selection can't indicate.</summary>
        public Func<ISelectionArgs, Task<bool?>> OnIndicate { get; set; }

        /// <summary>Gives the recorder factory; null when the selection can't record.</summary>
        public Func<object> GetObjectRecorderFactory { get; set; }
    }
}
