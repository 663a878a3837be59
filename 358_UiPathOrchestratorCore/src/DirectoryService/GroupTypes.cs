using System;

namespace UiPath.Orchestrator.Core.DirectoryService
{
    /// <summary>
    /// The bits of a directory group's groupType attribute (the same as the identity server's
    /// directory group types).
    /// </summary>
    [Flags]
    public enum GroupTypes : long
    {
        Unknown = 0,
        BuiltIn = 1 << 0,
        Global = 1 << 1,
        DomainLocal = 1 << 2,
        Universal = 1 << 3,
        Security = 1L << 31
    }

    /// <summary>
    /// What a directory search looks for.
    /// </summary>
    public enum SearchContext
    {
        All,
        Users,
        Groups
    }
}
