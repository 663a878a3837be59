/*
 * Paged browsing of remote items. A request names a parent, filter, page size and page token, and
 * the response returns values plus a next page token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces;

public interface IPagedBrowserService
{
    Task<GetChildrenResponse> GetChildrenAsync(GetChildrenRequest request, CancellationToken ct = default);

    public sealed class GetChildrenRequest
    {
        public IRemoteBrowserValue Parent { get; set; }
        public string Filter { get; set; }
        public string NextPageToken { get; set; }
        /// <summary>
        /// Nullable, so page size and refresh can be left unset.
        /// </summary>
        public int? PageSize { get; set; }
        public bool? ForceRefresh { get; set; }
    }

    public sealed class GetChildrenResponse
    {
        public IEnumerable<IRemoteBrowserValue> Values { get; set; }
        public string NextPageToken { get; set; }
    }

    public interface IRemoteBrowserValue
    {
        string ID { get; set; }
        string FullName { get; set; }
        bool IsFolder { get; set; }
        bool IsValidSelection { get; set; }
        Dictionary<string, string> Metadata { get; set; }
    }

    public class RemoteBrowserValue : IRemoteBrowserValue
    {
        public string ID { get; set; }
        public string FullName { get; set; }
        public bool IsFolder { get; set; }
        /// <summary>
        /// Items count as valid selections unless set otherwise.
        /// </summary>
        public bool IsValidSelection { get; set; } = true;
        public Dictionary<string, string> Metadata { get; set; }

        public RemoteBrowserValue()
        {
            // Metadata starts as an empty dictionary, not null.
            Metadata = new Dictionary<string, string>();
        }
    }
}
