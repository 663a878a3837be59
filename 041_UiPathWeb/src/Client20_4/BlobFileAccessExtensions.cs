/*
 * Gives short sync and async forms of the IBlobFileAccess calls. Each blocking method waits on its
 * async twin, which calls the matching WithHttpMessages operation with no custom headers and then
 * disposes what it does not return.
 */
using Microsoft.Rest;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Web.Client20_4
{
    public static class BlobFileAccessExtensions
    {
        public static System.IO.Stream Get(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string))
        {
            // GetAwaiter().GetResult() blocks the calling thread and rethrows the first exception
            // itself rather than an AggregateException.
            return operations.GetAsync(t, r, s).GetAwaiter().GetResult();
        }

        public static async System.Threading.Tasks.Task<System.IO.Stream> GetAsync(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // ConfigureAwait(false) resumes off the caller's context, which keeps the blocking Get
            // from waiting on a context it holds.
            var _result = await operations.GetWithHttpMessagesAsync(t, r, s, null, cancellationToken).ConfigureAwait(false);
            // Only the request is disposed, because the Body stream is handed to the caller, who
            // must read and dispose it.
            _result.Request.Dispose();
            return _result.Body;
        }

        public static void Put(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string))
        {
            operations.PutAsync(t, r, s).GetAwaiter().GetResult();
        }

        /// <summary>
        /// Nothing is returned, so the whole response is disposed as soon as the call completes.
        /// </summary>
        public static async System.Threading.Tasks.Task PutAsync(this IBlobFileAccess operations, string t = default(string), string r = default(string), string s = default(string), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            (await operations.PutWithHttpMessagesAsync(t, r, s, null, cancellationToken).ConfigureAwait(false)).Dispose();
        }
    }
}
