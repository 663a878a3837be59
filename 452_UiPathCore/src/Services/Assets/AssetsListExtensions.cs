/*
 * Runs an asset query into a list and then fills each asset's credential or key-value list fields
 * from its stored JSON values.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Core.Model.Assets;

namespace UiPath.Core.Services.Assets
{
    public static class AssetsListExtensions
    {
        public static List<UiAsset> ToAssetsList(this IQueryable<UiAsset> query)
        {
            var list = query.ToList();
            list.ForEach(a => AssetsManager.DeserializeComplexValues(a));
            return list;
        }

    }
}
