using System;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models
{
    /// <summary>
    /// A code symbol found by the code search: the file and the (zero-based) line and column where it is
    /// declared, so the result can open the file there.
    /// </summary>
    [Serializable]
    public class CodeSearchResultId : SearchResultId
    {
        public CodeSearchResultId(string filePath, int line, int column)
        {
            FilePath = filePath;
            Line = line;
            Column = column;
            Id = $"{filePath}:{line}:{column}";
        }

        public string FilePath { get; set; }

        public int Line { get; set; }

        public int Column { get; set; }
    }
}
