using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Shared
{
    /// <summary>
    /// The studio's compare window over two whole files; the studio host implements it. The task
    /// gives true when the user accepts the result, false when the window is closed without it.
    /// </summary>
    public interface IDiffService
    {
        Task<bool> WholeFileDiff(string title, DiffFileInfo left, DiffFileInfo right);
    }

    /// <summary>
    /// One side of a comparison: the file and the caption shown over it.
    /// </summary>
    public class DiffFileInfo
    {
        public DiffFileInfo(IFileInfo file, string title)
        {
            File = file;
            Title = title;
        }

        public IFileInfo File { get; }

        public string Title { get; }
    }
}
