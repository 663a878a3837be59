using System;
using System.IO;

namespace UiPath.CVLocalServer;

/// <summary>
/// Where the host program is found (ContentFolder: the folder this assembly was loaded from) and
/// where it runs (BuildFolder: the calling application's base folder).
/// </summary>
static class ContentFolderResolver
{
    public static string ContentFolder
    {
        get
        {
            // CodeBase, not Location: a shadow copy of the assembly has no content beside it.
            var codeBase = typeof(ContentFolderResolver).Assembly.CodeBase;
            return string.IsNullOrEmpty(codeBase) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(new Uri(codeBase).LocalPath);
        }
    }

    public static string BuildFolder => AppDomain.CurrentDomain.BaseDirectory;
}
