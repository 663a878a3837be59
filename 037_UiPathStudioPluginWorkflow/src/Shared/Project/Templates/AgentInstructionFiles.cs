using System;
using UiPath.Studio.Contracts.FileSystem;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Templates;

/// <summary>
/// AGENTS.md emitted into every project and solution folder, plus a CLAUDE.md that simply points at it. Any tool that reads AGENTS.md natively then gets the same guidance,
/// and Claude Code (which only reads CLAUDE.md) picks it up through the import.
/// </summary>
internal static partial class AgentInstructionFiles
{
    /// <summary>
    /// Used both as the file name and, via AgentsFileName, inside the import line; renaming either
    /// changes what ImportsAgentsFile and the stub match.
    /// </summary>
    public const string ClaudeFileName = "CLAUDE.md";
    public const string AgentsFileName = "AGENTS.md";

    // CLAUDE.md contains nothing but this import — the import is what makes Claude Code read
    // AGENTS.md.
    public static readonly string ClaudeContent = $"@{AgentsFileName}{Environment.NewLine}";

    /// <summary>
    /// Ends with a blank line so the template that inserts it can place the next heading or bullet
    /// directly after it.
    /// </summary>
    private const string WorkingHere =
"""
## Working here

- Load the `uipath-rpa` skill for anything touching a workflow file. For other `uip` areas use the
  matching skill, or `uip <cmd> --help` — not this file.
- `.xaml`, `.cs` and `project.json` are strict-schema files Studio must be able to reopen. Edit them
  through the skill's conventions, leave the Studio-generated view-state blocks alone, and run
  `uip rpa validate` after every change.
- Done means `uip rpa validate` comes back clean and `uip rpa build` succeeds. A change is not
  finished until both do.
- `uip rpa run` executes on this machine and may drive the desktop UI. Confirm with the user first.
- Only `uip rpa publish` when explicitly asked — it pushes a version to a shared Orchestrator tenant.

""";

    /// <summary>
    /// Shared by project and solution content; the trailing blank line separates it from the
    /// following section.
    /// </summary>
    private const string ProjectFolders =
"""
- `.objects/`, `.screenshots/` — Object Repository source. Commit these.
- `.settings/` — project settings. Commit these.
- `.local/` — generated. Don't edit or commit.

""";

    /// <summary>
    /// Appended last in both project and solution content.
    /// </summary>
    private const string WhenSomethingIsMissing =
"""
## When something is missing

- **`uip` not found** — ask the user to install it; it needs admin rights and installs runtimes, so
  don't run it yourself. A new shell is needed afterwards before `uip` is on PATH.
  `curl -fsSL https://download.example/cli/install.sh | bash` (macOS/Linux) or
  `irm https://download.example/cli/install.ps1 | iex` (Windows).
  Install trouble behind a corporate proxy is usually `@uipath` npm scope configuration:
  <https://docs.example/coding-agents/standalone/latest/user-guide/install-and-set-up>
- **No UiPath skills in your skill list** — run `uip skills install`, then restart the agent session.
  Skills installed mid-session are not loaded into the one already running.
- **Auth error** on anything touching Orchestrator, Studio Web, Integration Service or publishing —
  ask the user to run `uip login`. It opens a browser, so you can't complete it yourself.
  Non-interactive alternative: `uip login --client-id <id> --client-secret <secret>`.
- **No user to ask** (headless or CI) — stop and report the blocker. Don't install, publish, or guess.

""";

    // Major.minor.build of this assembly, e.g. 25.10.19.0 -> 25.10.19.
    private static string StudioVersion => typeof(AgentInstructionFiles).Assembly.GetName().Version?.ToString(3) ?? "unknown";

    /// <summary>
    /// Plain strings captured at creation time; only EntryPoint is checked for blank.
    /// </summary>
    internal sealed record ProjectFacts(string Name, string Type, string TargetFramework, string ExpressionLanguage, string EntryPoint);
}
