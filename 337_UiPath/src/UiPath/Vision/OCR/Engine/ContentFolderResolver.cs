using System;
using System.IO;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// The folder that ships with the OCR assemblies (tessdata and the like): the folder this
    /// assembly was loaded from.
    /// </summary>
    public static class ContentFolderResolver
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
    }
}
