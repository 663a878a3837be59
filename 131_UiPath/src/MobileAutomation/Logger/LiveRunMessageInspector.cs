/*
 * Base for the client and dispatch inspectors, holding the header name and namespace both use and
 * the shared id storage.
 */
namespace UiPath.MobileAutomation.Logger
{
    public abstract class LiveRunMessageInspector
    {
        protected const string HeaderName = "LoggedActionId";
        protected const string HeaderNameSpace = "NamespaceURI";
        protected readonly IMessageIdStorage MessageIdStorage;

        protected LiveRunMessageInspector(IMessageIdStorage messageIdStorage)
        {
            MessageIdStorage = messageIdStorage;
        }
    }
}
