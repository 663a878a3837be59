namespace UiPath.Studio.Contracts.CodedWorkflow
{
    /// <summary>
    /// The code editor's settings that the shell hands to the project process: font, tabs, margins and what the
    /// editor highlights. A new instance holds the editor's defaults.
    /// </summary>
    public class CodeEditorSettings
    {
        public string FontName { get; set; } = "Consolas";

        public double FontSize { get; set; } = 13;

        public bool AutoConvertTabToSpace { get; set; } = true;

        public int TabSize { get; set; } = 4;

        public bool ViewWhiteSpace { get; set; }

        public bool HighlightCurrentLine { get; set; } = true;

        public bool ShowStructureGuideLines { get; set; } = true;

        public bool AreLineNumbersVisible { get; set; } = true;

        public bool IsSelectionMarginVisible { get; set; } = true;

        public bool IsIndicatorMarginVisible { get; set; } = true;

        public bool ShowSelectionMatches { get; set; } = true;

        public bool HighlightReferences { get; set; } = true;

        public bool AreErrorSquigglesVisible { get; set; } = true;

        public bool EnableSourceDecompilation { get; set; }
    }
}
