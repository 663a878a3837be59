namespace UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Models
{
    /// <summary>How the code analyzer analyzes.</summary>
    public enum AnalysisStrategy
    {
        /// <summary>Through the C# language server's request handlers.</summary>
        Omnisharp,
    }

    /// <summary>What a code analyzer workspace is created for: the project's folder, and how it analyzes.</summary>
    public class CodeAnalyzerOptions
    {
        public string TargetDirectory { get; set; }

        public AnalysisStrategy AnalysisStrategy { get; set; }
    }

    /// <summary>How a project is added to the workspace: its language, whether a project for the sources of referenced symbols is added, and whether the folder's code files are added.</summary>
    public class AddProjectOptions
    {
        public string LanguageName { get; set; }

        public bool CreateSourceLinkProject { get; set; }

        public bool DiscoverDocuments { get; set; }
    }
}
