// Stand-in for the language server's MSBuild project system models (OmniSharp.MSBuild.Models): the
// project information and the diagnostics message that part 283's response models hold; nothing there
// reads their members.
namespace OmniSharp.MSBuild.Models
{
    public class MSBuildProject
    {
    }

    public class MSBuildDiagnosticsMessage
    {
    }
}
