using System;
using System.Collections.Generic;
using System.Threading;

namespace UiPath.Studio.DataBaseServer.Shared.Services
{
    /// <summary>
    /// How one call to the database server runs.
    /// </summary>
    public class DataBaseServiceCallArgs
    {
        public CancellationToken CancellationToken { get; set; }
    }

    /// <summary>
    /// A query's call: each chunk of results is handed to <see cref="OnResultChunkReceived"/> as it arrives.
    /// </summary>
    public class DataBaseServiceCallArgs<TResult> : DataBaseServiceCallArgs
    {
        public Action<List<TResult>> OnResultChunkReceived { get; set; }
    }
}
