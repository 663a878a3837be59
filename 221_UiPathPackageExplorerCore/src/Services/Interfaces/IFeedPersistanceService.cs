/*
 * Contract for loading the current feed list and saving an edited one.
 */
using System.Collections.Generic;
using UiPath.Studio.App.PackageExplorer;

namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    public interface IFeedPersistanceService
    {
        IEnumerable<IFeed> Load();

        void Save(IEnumerable<IFeed> feeds);
    }
}
