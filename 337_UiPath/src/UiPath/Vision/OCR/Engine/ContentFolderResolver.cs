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
                var location = typeof(ContentFolderResolver).Assembly.Location;
                return string.IsNullOrEmpty(location) ? AppDomain.CurrentDomain.BaseDirectory : Path.GetDirectoryName(location);
            }
        }
    }
}
