using System;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// Adds no members; the type alone tells the server to look up a file hash, using the inputs
    /// inherited from the base args.
    /// </summary>
    [Serializable]
    public sealed class QueryFileHashArgs : DataBaseParseArgs
    {
        public QueryFileHashArgs()
        {
        }
    }
}
