/*
 * Wraps one Word document file opened with the DocX library. The constructor loads an existing
 * file or creates a new one, the read and write methods work on its paragraphs, and every write
 * saves at once. CloseDocument, which Dispose and the finalizer also reach, saves one last time
 * and releases the document; after that, the read, write and replace methods throw because
 * Document is null.
 */
using System.Text.RegularExpressions;
using UiPath.Word.Properties;
using Xceed.Document.NET;
using Xceed.Words.NET;

namespace UiPath.Word;

public class FileDocument
{
    static FileDocument()
    {
        Licenser.LicenseKey = "XCEED-LICENSE-KEY-PLACEHOLDER";
    }
    
    public FileDocument(string documentPath, bool createNew = true)
    {
        // Resolves a relative path against the current directory before the existence check and
        // the load.
        documentPath = Path.GetFullPath(documentPath);
        if (File.Exists(documentPath))
        {
            try
            {
                Document = DocX.Load(documentPath);
            }
            catch (FormatException e)
            {
                // The check is case-sensitive: a FormatException from a ".docx" file is rethrown
                // as is, while any other extension, ".DOCX" included, gets the localized
                // unsupported-format message naming the extension.
                if (Path.GetExtension(documentPath).Equals(".docx"))
                    throw;

                throw new FormatException(
                    string.Format(UiPath_Word.FormatNotSupported, new FileInfo(documentPath).Extension), e);
            }
        }

        else
        {
            if (createNew)
                Document = DocX.Create(documentPath);
            else
            {
                throw new WordException(UiPath_Word.FileNotFound);
            }
        }
    }

    ~FileDocument()
    {
        Dispose();
    }

    private DocX Document { get; set; }

    public void CloseDocument()
    {
        // Save errors are ignored so that disposal still runs; setting Document to null makes
        // later calls to this method do nothing.
        try
        {
            Document?.Save();
        }
        catch
        {
        }
        finally
        {
            Document?.Dispose();
            Document = null;
        }
    }

    public string ReadText()
    {
        var documentText = string.Empty;

        for (var i = 0; i < Document.Paragraphs.Count; i++)
        {
            var paragraph = Document.Paragraphs[i];
            // No separator is added while the text is still empty, so paragraphs "", "a" and ""
            // give "a" followed by one newline.
            documentText += (string.IsNullOrEmpty(documentText) ? string.Empty : Environment.NewLine) +
                            paragraph.Text;
        }

        return documentText;
    }

    public void WriteText(string text)
    {
        // Text is appended to the last paragraph; an empty document first gets one paragraph,
        // which becomes index 0.
        var lines = Document.Paragraphs.Count;
        if (lines == 0)
        {
            //Document is empty
            Document.InsertParagraph();
            Document.Paragraphs[lines].InsertText(text);
        }
        else
        {
            Document.Paragraphs[lines - 1].InsertText(text);
        }

        Document.Save();
    }

    public void WriteLnText(string text)
    {
        Document.InsertParagraph(text);
        Document.Save();
    }

    public bool ReplaceText(string search, string replace)
    {
        // Matches are counted before replacing, ignoring case, to report whether anything was
        // found; the document is saved either way.
        var found = Document.FindAll(search, RegexOptions.IgnoreCase);
        Document.ReplaceText(search, replace, false, RegexOptions.IgnoreCase);
        Document.Save();
        return found.Count > 0;
    }

    public void Dispose()
    {
        CloseDocument();
    }
}
