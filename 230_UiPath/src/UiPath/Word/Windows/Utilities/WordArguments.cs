/*
 * Holds the options the document factory reads when it finds, opens or creates a Word document,
 * including an optional sensitivity label change; the four flags that have initialisers default to
 * true.
 */
namespace UiPath.Word.Windows.Utilities
{
    public sealed class WordArguments
    {
        public string Path { get; set; }

        public bool CreateIfNotExists { get; set; } = true;

        public bool ReadOnly { get; set; }

        public bool AutoSave { get; set; } = true;

        public int WindowHandle { get; set; }

        public bool CloseDocumentOnDispose { get; set; } = true;

        internal bool UseExternalInstanceManagement { get; set; }

        public bool Visible { get; set; } = true;

        public WordLabelOperation SensitivityOperation { get; set; }

        public IWordLabelObject SensitivityLabel { get; set; }

        public WordArguments() { }

        /// <summary>
        /// Copies every option except WindowHandle, SensitivityOperation and SensitivityLabel,
        /// which keep their defaults in the copy.
        /// </summary>
        internal WordArguments(WordArguments source)
        {
            Path = source.Path;
            CreateIfNotExists = source.CreateIfNotExists;
            ReadOnly = source.ReadOnly;
            AutoSave = source.AutoSave;
            CloseDocumentOnDispose = source.CloseDocumentOnDispose;
            UseExternalInstanceManagement = source.UseExternalInstanceManagement;
            Visible = source.Visible;
        }
    }
}
