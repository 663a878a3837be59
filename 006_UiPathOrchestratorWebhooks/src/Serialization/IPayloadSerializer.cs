/*
 * Writes a payload to a stream and sets the matching content type on HTTP content.
 */
using System.IO;
using System.Net.Http;

namespace UiPath.Orchestrator.Webhooks.Serialization
{
    public interface IPayloadSerializer
    {
        void Serialize(Stream stream, object payload);

        void SetContentType(HttpContent content);
    }
}
