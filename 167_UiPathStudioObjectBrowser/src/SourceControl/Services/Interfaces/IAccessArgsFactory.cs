using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces
{
    /// <summary>
    /// Builds the file system access arguments for an object of the library: its folder, asked of
    /// source control before the object is edited or deleted and given back afterwards. Null means
    /// the object needs no source control access.
    /// </summary>
    public interface IAccessArgsFactory
    {
        /// <param name="excludeChildren">True to leave the folders of the object's child objects out (an edit of the object alone).</param>
        Task<BeginAccessArgs> CreateBeginAccessArgs(LibrarySourceModel source, ObjectModel model, bool excludeChildren);

        Task<IEndAccessArgs> CreateEndAccessArgs(LibrarySourceModel source, ObjectModel model);
    }
}
