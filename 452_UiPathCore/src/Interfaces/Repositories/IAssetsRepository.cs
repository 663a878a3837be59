/*
 * Asset repository, transient in dependency injection, that adds lookup by a string robot id and
 * deletion by a numeric robot id.
 */
using Abp.Dependency;
using System.Collections.Generic;
using UiPath.Core.Model.Assets;
using UiPath.Core.Services;

namespace UiPath.Core.Interfaces.Repositories
{
    public interface IAssetsRepository : IUiPathRepository<UiAsset>, ITransientDependency
    {
        IEnumerable<UiAsset> GetAssetValuesForRobot(string robotId);

        void DeleteRobotAssets(long robotId);
    }
}
