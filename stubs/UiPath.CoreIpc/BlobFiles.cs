// Stand-in for the IPC library's blob file contracts: where and how a file of an orchestrator bucket is read or
// written (the storage's address, verb and headers), and the HTTP request that does it.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UiPath.CoreIpc.DataContracts
{
    /// <summary>The storage address of a bucket file and the request that reads or writes it there.</summary>
    public class BlobFileAccessDto
    {
        public string Uri { get; set; }

        /// <summary>The HTTP verb (GET to read, PUT to write).</summary>
        public string Verb { get; set; }

        /// <summary>Whether the storage wants the orchestrator's token too.</summary>
        public bool RequiresAuth { get; set; }

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }

    public static class BlobFileRequestBuilder
    {
        /// <summary>The request to the file's storage address, with its verb (PUT when none is given) and headers.</summary>
        public static HttpRequestMessage BuildRequestMessage(BlobFileAccessDto blob)
        {
            var request = new HttpRequestMessage(new HttpMethod(string.IsNullOrEmpty(blob.Verb) ? "PUT" : blob.Verb), new Uri(blob.Uri));
            foreach (var header in blob.Headers ?? new Dictionary<string, string>())
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }

            return request;
        }
    }
}
