// Stand-in for the activities contracts: what an activity tells the studio about the object-library
// entries it uses.
using System.Collections.Generic;

namespace UiPath.Activities.Contracts
{
    public interface IHasObjectReferences
    {
        /// <summary>The reference ids of the library entries that the activity uses.</summary>
        IReadOnlyList<string> GetObjectReferences();

        /// <summary>The content kinds of library entries that the activity takes.</summary>
        IReadOnlyList<string> GetSupportedContent();

        /// <summary>Whether the activity holds content that could go into the library.</summary>
        bool HasContent();
    }
}
