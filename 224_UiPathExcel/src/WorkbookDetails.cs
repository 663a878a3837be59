/*
 * Immutable details of a workbook: name, folder path, full name and read-only flag. CombinedPath
 * joins Path and Name with Path.Combine. For example, C:\Data and Book1.xlsx give
 * C:\Data\Book1.xlsx.
 */
using System.IO;

namespace UiPath.Excel
{
    internal struct WorkbookDetails
    {
        public WorkbookDetails(string name, string path, string fullName, bool isReadonly)
        {
            Name = name;
            Path = path;
            Readonly = isReadonly;
            FullName = fullName;
        }

        internal string Name { get; }

        internal bool Readonly { get; }

        public string Path { get; }
        public string FullName { get;  }

        public string CombinedPath => System.IO.Path.Combine(Path, Name);
    }
}
