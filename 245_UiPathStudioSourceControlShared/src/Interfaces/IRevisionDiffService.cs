/*
 * Asynchronously compares two revisions, taking the newer one first and then the older one, and
 * returns the changes as a read-only collection.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Models;

namespace UiPath.Studio.SourceControl.Shared.Interfaces
{
    public interface IRevisionDiffService
    {
        Task<IReadOnlyCollection<IChange>> Diff(Revision newer, Revision older);
    }
}
