/*
 * Holds one file name with an optional hash, and can overwrite itself from another result.
 */
using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    [Serializable]
    public sealed class QueryFileHashResult : ICopyFrom<QueryFileHashResult>
    {
        public string FileName { get; set; }

        public byte[]? Hash { get; set; }

        public void CopyFrom(QueryFileHashResult other)
        {
            FileName = other.FileName;
            // Assigns the array reference, so both objects then share one hash buffer.
            Hash = other.Hash;
        }
    }
}
