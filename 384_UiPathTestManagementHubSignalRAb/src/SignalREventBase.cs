/*
 * Abstract event base: each subclass supplies a group id and a name, and ToString renders the
 * object as JSON.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.SignalR.Abstractions.SignalREvents
{
    public abstract class SignalREventBase
    {
        public abstract string GetGroupId();
        public abstract string GetName();

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
