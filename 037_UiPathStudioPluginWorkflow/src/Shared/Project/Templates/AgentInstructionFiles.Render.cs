using System;
using System.IO;
using System.Linq;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

internal static partial class AgentInstructionFiles
{
    // Writes an AGENTS.md plus CLAUDE.md stub into the project folder, or into the solution folder
    // when the solution folder is the project's folder or contains it. Existing files are never
    // overwritten. Any failure is swallowed — these are nice-to-have guide files, never load-bearing.
    public static void Write(
        IExtendedFileSystem fileSystem,
        string projectDirectory,
        ProjectFacts project,
        string solutionDirectory = null,
        string solutionName = null)
    {
        // With no project folder there is nowhere to write, and the solution-folder check below
        // needs a project path to compare.
        if (string.IsNullOrEmpty(projectDirectory)) return;

        // Runs before writing so an existing lone CLAUDE.md is moved into AGENTS.md first;
        // otherwise WriteIfAbsent would create a fresh AGENTS.md and the old content would stay
        // orphaned in CLAUDE.md.
        PromoteLoneClaudeFile(fileSystem, projectDirectory);

        // A project inside a solution gets its instructions at the solution level:
        // an agent opening the solution folder is the one that needs them.
        if (!string.IsNullOrEmpty(solutionDirectory) &&
            solutionDirectory.IsPathEqualOrBaseOf(projectDirectory))
        {
            // The project folder then gets no files of its own; only the solution folder receives
            // them.
            WriteFiles(fileSystem, solutionDirectory, BuildSolutionContent(solutionName));
            return;
        }

        WriteFiles(fileSystem, projectDirectory, BuildProjectContent(project));
    }

    private static void WriteFiles(IExtendedFileSystem fileSystem, string directory, string agentsContent)
    {
        // Each file is written independently, so one failing or already present does not stop the
        // other.
        WriteIfAbsent(fileSystem, Path.Combine(directory, AgentsFileName), agentsContent);
        WriteIfAbsent(fileSystem, Path.Combine(directory, ClaudeFileName), ClaudeContent);
    }

    // A folder holding a CLAUDE.md with instructions but no AGENTS.md gets that content moved into
    // AGENTS.md, and CLAUDE.md becomes the import stub. A CLAUDE.md that is empty or already imports
    // AGENTS.md is left as it is.
    private static void PromoteLoneClaudeFile(IExtendedFileSystem fileSystem, string directory)
    {
        var agentsFile = Path.Combine(directory, AgentsFileName);
        var claudeFile = Path.Combine(directory, ClaudeFileName);

        try
        {
            // Only acts when CLAUDE.md exists and AGENTS.md does not; if both exist, neither is
            // touched.
            if (fileSystem.File.Exists(agentsFile) || !fileSystem.File.Exists(claudeFile)) return;

            // Strips a leading byte order mark so an otherwise empty or import-only file is still
            // recognised below.
            var content = System.Text.Encoding.UTF8.GetString(fileSystem.File.ReadAllBytes(claudeFile)).TrimStart('\uFEFF');
            if (string.IsNullOrWhiteSpace(content) || ImportsAgentsFile(content)) return;

            // Copy happens before the stub overwrite, so a failed copy leaves CLAUDE.md with its
            // original content; overwrite false also guards against AGENTS.md appearing in
            // between.
            fileSystem.File.Copy(claudeFile, agentsFile, overwrite: false);
            fileSystem.File.WriteAllText(claudeFile, ClaudeContent);
        }
        catch (Exception ex)
        {
            ex.TraceAsWarning($"Could not move '{claudeFile}' to '{agentsFile}'");
        }
    }

    private static bool ImportsAgentsFile(string content) =>
        content.Split('\n').Any(line => line.Trim().Equals("@AGENTS.md", StringComparison.OrdinalIgnoreCase));

    private static void WriteIfAbsent(IExtendedFileSystem fileSystem, string filePath, string content)
    {
        try
        {
            // The existence check is a shortcut; FileMode.CreateNew still throws if the file
            // appears in between, and that throw lands in the catch instead of overwriting.
            if (fileSystem.File.Exists(filePath)) return;
            using var writer = new StreamWriter(fileSystem.File.Open(filePath, FileMode.CreateNew));
            writer.Write(content);
        }
        catch (Exception ex)
        {
            ex.TraceAsWarning($"Could not write agent instruction file '{filePath}'");
        }
    }

    public static string BuildProjectContent(ProjectFacts project)
    {
        // A blank entry point is shown as a placeholder so the Layout list never has an empty
        // path.
        var entryPoint = string.IsNullOrWhiteSpace(project.EntryPoint) ? "(no entry point set yet)" : project.EntryPoint;

        // The raw literal's line endings follow the source file, so they are normalised before
        // writing.
        return NormalizeLineEndings(
$"""
# UiPath Project: {project.Name}

Type: {project.Type} · Target: {project.TargetFramework} · Expressions: {project.ExpressionLanguage} · Studio: {StudioVersion}

{WorkingHere}
## Layout

- `{entryPoint}` — entry point
- `project.json` — manifest: dependencies, entry point, expression language, target framework.
  Ground truth; prefer it over the header above, which is a snapshot from creation time.
{ProjectFolders}
{WhenSomethingIsMissing}
""");
    }

    /// <summary>
    /// WorkingHere ends in a blank line, so the extra bullet appended straight after it starts its
    /// own paragraph.
    /// </summary>
    public static string BuildSolutionContent(string solutionName) => NormalizeLineEndings(
$"""
# UiPath Solution: {solutionName}

{WorkingHere}- Each project lives in its own subfolder. Run `uip rpa` from that folder, or pass `--project-dir`.

## Layout

Each project folder holds:

- `project.json` — manifest: dependencies, entry point, expression language, target framework.
{ProjectFolders}
{WhenSomethingIsMissing}
""");

    // Writes the text with the platform's line endings.
    private static string NormalizeLineEndings(this string text) =>
        text.Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
}
