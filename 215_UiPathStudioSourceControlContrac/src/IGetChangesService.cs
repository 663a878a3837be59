/*
 * Asynchronously lists the current changes, in the same shape as
 * ISourceControlProvider.GetChangesAsync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IGetChangesService
    {
        Task<IEnumerable<IChange>> GetChangesAsync();
    }
}
