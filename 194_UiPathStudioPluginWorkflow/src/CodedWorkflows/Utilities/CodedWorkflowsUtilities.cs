/*
 * Collects the using directives at the top of a C# file into a set, stopping at the first nonblank
 * line that does not start with "using".
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities
{
    internal static class CodedWorkflowsUtilities
    {
        /// <summary>
        /// Read file until line that didn't start with using, add all using to hashSet
        /// </summary>
        public static void ReadUsingsLine(string path, HashSet<string> hashSet)
        {
            string line = null;
            var usingBuilder = new StringBuilder();
            using (FileStream fileStream = File.OpenRead(path))
            {
                using (var streamReader = new StreamReader(fileStream, Encoding.UTF8, true, 128))
                {
                    // Matching lines are appended without separators; because each directive ends
                    // with a semicolon, "using System;" and "using System.IO;" still parse as two
                    // directives.
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        if (line.TrimStart().StartsWith("using"))
                        {
                            usingBuilder.Append(line);
                        }
                        else if (!line.IsNullOrEmpty())
                        {
                            break;
                        }
                    }

                    // Roslyn parses the collected text, and each directive's text is added to the
                    // set, so duplicates collapse.
                    var syntaxTree = CSharpSyntaxTree.ParseText(usingBuilder.ToString());
                    hashSet.UnionWith(syntaxTree
                        .GetCompilationUnitRoot()
                        .Usings.Select(x => x.ToString()));
                }
            }
        }
    }
}
