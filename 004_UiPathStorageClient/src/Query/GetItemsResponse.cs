/*
 * Holds the items a listing returns; Dispose does nothing, and Empty is one shared instance whose
 * Items should stay untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Storage.Client.Query
{
    public sealed class GetItemsResponse : IDisposable
    {
        public IEnumerable<BlobItem> Items { get; set; }

        public void Dispose()
        {
        }

        public static GetItemsResponse Empty { get; } = new GetItemsResponse
        {
            Items = Enumerable.Empty<BlobItem>()
        };
    }
}
