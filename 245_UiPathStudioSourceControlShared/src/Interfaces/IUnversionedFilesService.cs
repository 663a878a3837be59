/*
 * Asynchronously lists unversioned files as System.IO.Abstractions types; the root directory is
 * optional and defaults to null.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface IUnversionedFilesService
    {
        Task<IEnumerable<FileInfoBase>> GetUnversionedFiles(DirectoryInfoBase rootDir = null);
    }
}
