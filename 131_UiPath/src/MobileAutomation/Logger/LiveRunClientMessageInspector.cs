/*
 * Client-side WCF message inspector that adds the id from shared storage as a header on each
 * outgoing request; replies are left untouched.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;

namespace UiPath.MobileAutomation.Logger
{
    public class LiveRunClientMessageInspector : LiveRunMessageInspector, IClientMessageInspector
    {
        public LiveRunClientMessageInspector(IMessageIdStorage messageIdStorage)
            : base(messageIdStorage)
        {
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // With null storage the header is still added, carrying a null value.
            var header = MessageHeader.CreateHeader(HeaderName, HeaderNameSpace, MessageIdStorage?.GetId());
            request.Headers.Add(header);

            return null;
        }
    }
}
