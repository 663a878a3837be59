/*
 * Service-side WCF inspector that reads the id header from each incoming request and puts it into
 * storage, the counterpart of the client inspector that writes it; replies are not changed.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace UiPath.MobileAutomation.Logger
{
    internal class LiveRunDispatchMessageInspector : LiveRunMessageInspector, IDispatchMessageInspector
    {
        public LiveRunDispatchMessageInspector(IMessageIdStorage messageIdStorage)
            : base(messageIdStorage)
        {
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            // FindHeader gives -1 when the header is absent, so such requests leave storage as it
            // was; an empty value is ignored as well.
            if (request.Headers.FindHeader(HeaderName, HeaderNameSpace) >= 0)
            {
                var messageId = request.Headers.GetHeader<string>(HeaderName, HeaderNameSpace);
                if (!string.IsNullOrEmpty(messageId))
                {
                    MessageIdStorage.SetId(messageId);
                }
            }

            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }
}
