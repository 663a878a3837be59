using System.Net;

namespace UiPath.Orchestrator.Application.Dto
{
    /// <summary>
    /// The result of one item of a bulk operation: its key, its status and a body (the result or
    /// the error) serialized as text.
    /// </summary>
    public class BulkItemDto<TKey>
    {
        public TKey Key { get; set; }

        public HttpStatusCode Status { get; set; }

        public string Body { get; set; }
    }
}
