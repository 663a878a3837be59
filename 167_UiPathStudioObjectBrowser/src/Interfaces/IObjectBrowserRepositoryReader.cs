/*
 * Declares an asynchronous reader that returns object model arrays for a library source beneath a
 * parent, either directly or recursively. It also has a support check, an activity-support query
 * and a reset.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.Interfaces
{
    public interface IObjectBrowserRepositoryReader
    {
        /// <summary>
        /// This is a settable delegate rather than a method, so callers can swap in their own
        /// support check at run time.
        /// </summary>
        Func<bool> GetIsSupported { get; set; }

        Task<ObjectModel[]> GetObjectsAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false);

        Task<ObjectModel[]> GetObjectsRecursiveAsync(LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false);

        Task<ObjectModel[]> GetObjectsMetadataRecursiveAsync(
            LibrarySourceModel source, ObjectModel parent, CancellationToken ct, bool createIfNotExists = false);

        bool HasActivitySupport();

        void Reset();
    }
}
