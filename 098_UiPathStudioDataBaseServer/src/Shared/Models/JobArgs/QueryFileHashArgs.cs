using System;
using System.Collections.Generic;

namespace UiPath.Studio.DataBaseServer.Shared.Models.JobArgs
{
    /// <summary>
    /// Asks the server for the hashes of the workflow files it names.
    /// </summary>
    [Serializable]
    public sealed class QueryFileHashArgs : DataBaseParseArgs
    {
        public QueryFileHashArgs()
        {
        }

        /// <summary>The workflow files whose hashes are asked for.</summary>
        public List<string> Workflows { get; set; }
    }
}
