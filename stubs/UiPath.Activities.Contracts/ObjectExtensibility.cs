// Stand-in for the activities contracts' extensibility contract (not served here): an object that a package hands
// the studio carries a repository of further named objects (part 013: its resource factories).
using System.Collections.Generic;

namespace UiPath.Activities.Contracts
{
    public interface IObjectExtensibility
    {
        Dictionary<string, object> Repository { get; set; }
    }
}
