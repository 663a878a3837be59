using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;

namespace UiPath.Studio.Terminal;

/// <summary>
/// Clipboard → shell-path paste, keyed by terminal id. Pastes file-copy
/// refs as paths, clipboard images as real image bytes written to a managed temp
/// <c>.png</c>, or plain text unchanged. All path conversion is injected,
/// keeping this free of shell specifics; the temp images live in a per-user
/// app folder and are deleted on dispose.
/// </summary>
internal sealed class ClipboardPasteService : IDisposable
{
    /// <summary>
    /// Delegates take the terminal id first, so path conversion and quoting can differ per
    /// terminal's shell.
    /// </summary>
    private readonly Func<string, bool> _terminalExists;
    private readonly Action<string, string> _pasteTextToTerminal;
    private readonly Func<string, string, string> _toShellPath;
    private readonly Func<string, string, string> _quoteForShell;
    private readonly List<string> _tempPasteFiles = [];

    public ClipboardPasteService(
        Func<string, bool> terminalExists,
        Action<string, string> pasteTextToTerminal,
        Func<string, string, string> toShellPath,
        Func<string, string, string> quoteForShell)
    {
        _terminalExists = terminalExists;
        _pasteTextToTerminal = pasteTextToTerminal;
        _toShellPath = toShellPath;
        _quoteForShell = quoteForShell;
    }

    /// <summary>
    /// Pastes the Windows clipboard into the given terminal. File-list
    /// refs (file copy from Explorer) are pasted as their shell paths; raw image
    /// data (e.g. a screenshot) is written to a managed temp <c>.png</c> and that
    /// path is pasted instead; otherwise plain text is pasted unchanged. Clipboard
    /// text is delivered ONLY through <see cref="_pasteTextToTerminal"/>.
    /// </summary>
    public void PasteFromClipboard(string id)
    {
        // An unknown id returns before the clipboard is touched, and no temp image is written.
        if (!_terminalExists(id))
        {
            return;
        }

        string text;
        try
        {
            text = ReadClipboardAsPasteText(id);
        }
        catch (Exception ex)
        {
            // Clipboard can be locked by another process; never crash the
            // caller or leak raw clipboard content — log the exception only.
            Trace.TraceInformation($"[Terminal] Clipboard read failed: {ex}");
            return;
        }
        // An empty result (no supported format, or a failed image write) pastes nothing.
        if (!string.IsNullOrEmpty(text))
        {
            _pasteTextToTerminal(id, text);
        }
    }

    /// <summary>
    /// Pastes OS-dragged <paramref name="paths"/> into the given terminal:
    /// converted to the host shell's path convention and
    /// quoted exactly as a clipboard file drop is, delivered through
    /// <see cref="_pasteTextToTerminal"/>. No-op when the terminal is unknown
    /// or the set is empty.
    /// </summary>
    public void PastePathsTo(string id, IReadOnlyList<string> paths)
    {
        if (!_terminalExists(id) || paths.Count == 0)
        {
            return;
        }

        // Each path is converted before quoting, and an empty converted path is dropped by
        // QuoteJoinPaths.
        var text = QuoteJoinPaths(id, paths.Select(p => _toShellPath(id, p)));
        if (!string.IsNullOrEmpty(text))
        {
            _pasteTextToTerminal(id, text);
        }
    }

    /// <summary>
    /// Image interop channel: writes a bitmap supplied by the caller
    /// to the per-user temp PNG folder with the same naming/delete-on-dispose
    /// lifecycle, converts the path to the shell convention (reusing
    /// <see cref="_toShellPath"/>), quotes, and pastes it. Only the path is
    /// pasted. No-op when the terminal is unknown or the bitmap is null.
    /// </summary>
    public void PasteImageTo(string id, BitmapSource image)
    {
        if (!_terminalExists(id) || image is null)
        {
            return;
        }

        var imagePath = WriteImageToTempPng(image);
        if (!string.IsNullOrEmpty(imagePath))
        {
            _pasteTextToTerminal(id, _quoteForShell(id, _toShellPath(id, imagePath)));
        }
    }

    private string ReadClipboardAsPasteText(string id)
    {
        // File lists take precedence over images and text. A copy offering several formats pastes
        // as paths.
        if (Clipboard.ContainsFileDropList())
        {
            var files = Clipboard.GetFileDropList();
            // The query is lazy; conversion runs inside QuoteJoinPaths while it enumerates.
            var paths = from entry in files.Cast<string>() select _toShellPath(id, entry);
            return QuoteJoinPaths(id, paths);
        }

        if (Clipboard.ContainsImage())
        {
            var image = Clipboard.GetImage();
            var imagePath = WriteImageToTempPng(image);
            // Convert to the host shell's path convention first, then quote it.
            return string.IsNullOrEmpty(imagePath) ? string.Empty : _quoteForShell(id, _toShellPath(id, imagePath));
        }

        if (Clipboard.ContainsText())
        {
            return Clipboard.GetText();
        }

        return string.Empty;
    }

    private string WriteImageToTempPng(System.Windows.Media.Imaging.BitmapSource? image)
    {
        if (image is null)
        {
            return string.Empty;
        }

        try
        {
            var directory = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "UiPath", "Studio", "Terminal", "Paste");
            Directory.CreateDirectory(directory);

            // A new GUID name with CreateNew means an existing file is never overwritten; a
            // collision throws and yields an empty path.
            var fileName = $"img-{Guid.NewGuid():N}.png";
            var fullPath = Path.Combine(directory, fileName);

            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new FileStream(fullPath, FileMode.CreateNew, FileAccess.Write))
            {
                encoder.Save(stream);
            }

            // Only a file that was fully written is recorded for deletion; a failed write leaves
            // no tracked file.
            _tempPasteFiles.Add(fullPath);
            return fullPath;
        }
        catch (Exception ex)
        {
            Trace.TraceInformation($"[Terminal] Failed to write pasted image to temp: {ex}");
            return string.Empty;
        }
    }

    /// <summary>
    /// Paths are quoted and then joined by single spaces, for example "a b" and c give '"a b" c'
    /// under double-quote quoting.
    /// </summary>
    private string QuoteJoinPaths(string id, IEnumerable<string> paths)
    {
        var buffer = new StringBuilder();
        foreach (var path in paths)
        {
            if (string.IsNullOrEmpty(path))
            {
                continue;
            }

            if (buffer.Length > 0)
            {
                buffer.Append(' ');
            }

            buffer.Append(_quoteForShell(id, path));
        }

        return buffer.ToString();
    }

    public void Dispose()
    {
        // Deletion is best-effort: a locked file is logged and skipped, and the list is cleared
        // anyway.
        foreach (var path in _tempPasteFiles)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceInformation($"[Terminal] Failed to delete temp paste file '{path}': {ex}");
            }
        }

        _tempPasteFiles.Clear();
    }
}
