// Stand-in for the OData query library of ASP.NET Web API (not served here): the query options.
using System;

namespace System.Web.OData.Query
{
    [Flags]
    public enum AllowedQueryOptions
    {
        None = 0x0,
        Filter = 0x1,
        Expand = 0x2,
        Select = 0x4,
        OrderBy = 0x8,
        Top = 0x10,
        Skip = 0x20,
        InlineCount = 0x40,
        Format = 0x80,
        SkipToken = 0x100,
        Count = InlineCount,
        Supported = OrderBy | Filter | Top | Skip | Count | Select | Expand | Format,
        All = Filter | Expand | Select | OrderBy | Top | Skip | Count | Format | SkipToken
    }
}
