/*
 * Marks paths to skip: file names starting with "~", and files under ".local\install" other than
 * CodedWorkflow.cs.
 */
using System.IO;

namespace UiPath.Studio.CodedWorkflows.Analyzer.Utils;

internal static class CodeFilePathFilterUtil
{
    public static bool IsTemporaryCodeFile(string filePath)
    {
        return Path.GetFileName(filePath).StartsWith("~") || (Path.GetDirectoryName(filePath).Contains(@".local\install") && Path.GetFileName(filePath) != "CodedWorkflow.cs");
    }
}
