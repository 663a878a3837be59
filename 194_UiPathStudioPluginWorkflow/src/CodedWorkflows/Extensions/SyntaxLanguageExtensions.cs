using System.Threading;
using System;
using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet.Reflection;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Extensions;

internal static class SyntaxLanguageExtensions
{
    /// <summary>
    /// Queue a batch of files on the given syntax language in order for them to have a parsed representation.
    /// </summary>
    public static void QueueFilesOnSyntaxLanguage(this ISyntaxLanguage syntaxLanguage, IList<string> files)
    {
        //NOTE: this implementation would be simpler by adding the files to the editor or document and let Actipro do the parsing
        // but since we don't have editors or documents that would be an overkill
        var projectAssembly = syntaxLanguage.GetService<IProjectAssembly>();

        foreach (string file in files)
        {
            // Files already in the project assembly are skipped, so nothing is queued twice.
            if (!projectAssembly.SourceFiles.Contains(file))
            {
                projectAssembly.SourceFiles.QueueFile(syntaxLanguage, file);
            }
        }

        // Blocks the caller until the source file count reaches the batch size or 30 seconds pass.
        // Whether the wait timed out is ignored.
        SpinWait.SpinUntil(() => projectAssembly.SourceFiles.Count >= files.Count, TimeSpan.FromSeconds(30));
    }
}
