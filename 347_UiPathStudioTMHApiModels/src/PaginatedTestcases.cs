using System.Collections.Generic;

namespace UiPath.Studio.TMHApi.Models
{
    /// <summary>
    /// One page of a testcase search
    /// </summary>
    public sealed class PaginatedTestcases
    {
        public List<Testcase> Testcases { get; set; }

        public int Page { get; set; }

        public int Total { get; set; }
    }
}
