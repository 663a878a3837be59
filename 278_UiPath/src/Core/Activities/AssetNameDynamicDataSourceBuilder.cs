/*
 * Offers the Orchestrator assets of the folder named by FolderPath as a searchable, paged data
 * source for designer autocomplete, and answers value-type lookups by asset name.
 * GetDynamicDataSourceAsync resolves the folder id, fetches that folder's assets, caches them in
 * _assets, then filters, sorts and pages them into AssetNameDataSource. GetAssetType and the data
 * source's converter both read that cache, so they return null until a fetch has succeeded. Any
 * failure leaves the data source empty.
 */
using System;
using System.Activities;
using System.Activities.DesignViewModels;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.Activities.Api.Base;
using UiPath.Orchestrator.Client;
using UiPath.Orchestrator.Client.Models;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Services;

namespace UiPath.Core.Activities
{
    internal class AssetNameDynamicDataSourceBuilder : FolderPathDynamicDataSourceBuilder
    {
        protected ODataResponseListAssetDto _assets;
        /// <summary>
        /// Optional extra predicate; when null, every fetched asset passes.
        /// </summary>
        protected Func<AssetDto, bool> _assetFilter;

        internal DataSource<AssetDto> AssetNameDataSource { get; set; }

        public AssetNameDynamicDataSourceBuilder(IAccessProvider tokenProvider, 
            IDesignServices designServices = null, string folderPath = null, Func<AssetDto, bool> assetFilter = null)
            : base(tokenProvider, designServices)
        {
            FolderPath = folderPath;
            _assetFilter = assetFilter;

            // The data source must exist before any query, because every path through
            // GetDynamicDataSourceAsync writes its Data.
            ConfigureAssetNameDataSource();
        }

        public string FolderPath { get; set; }

        public override async ValueTask<IDataSource> GetDynamicDataSourceAsync(
            string searchText, int limit, int skip, CancellationToken ct = default)
        {
            try
            {
                if (await EnsureInit(ct))
                {
                    if (await GetFolderIdFromFolderPath(FolderPath) is long folderId)
                    {
                        var assets = await _orchestrator.Assets.GetAssetsAsync(null, null, null, null, null, null, null, folderId, ct);

                        if (assets?.Value != null)
                        {
                            // The cache is replaced only when the response has a list; a failed
                            // fetch keeps the previous one for GetAssetType.
                            await SafeExecuteAsync(() => _assets = assets, ct);

                            // Example: with searchText "db", skip 0 and limit 100, this keeps the
                            // filtered assets whose name contains "db" in any case, ordered by
                            // name, and takes the first 100; a null searchText makes Contains
                            // throw, which ends in the empty result.
                            AssetNameDataSource.Data =
                                _assets.Value.Where(_assetFilter ?? (_ => true))
                                    .Where(q => q.Name.Contains(searchText, StringComparison.InvariantCultureIgnoreCase))
                                   .OrderBy(q => q.Name)
                                   .Skip(skip)
                                   .Take(limit)
                                   .ToArray();
                            return AssetNameDataSource;
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            // Reached when init fails, the folder can't be resolved, the response has no list, or
            // anything throws.
            AssetNameDataSource.Data = Array.Empty<AssetDto>();
            return AssetNameDataSource;
        }

        public AssetDtoValueType? GetAssetType(string assetName)
        {
            // Matches the name exactly and case-sensitively; null when nothing is cached or no
            // asset matches.
            return _assets?.Value?.FirstOrDefault(a => a.Name == assetName)?.ValueType;
        }

        private void ConfigureAssetNameDataSource()
        {
            // Id and label are both the asset name; the converter turns an asset into a literal
            // argument of its name and turns a literal argument back into the cached asset of that
            // name, giving null for a non-literal.
            AssetNameDataSource = DataSourceBuilder<AssetDto>.WithId(s => s.Name)
                .WithLabel(s => s.Name)
                .WithSingleItemConverter(
                    s => s.Name.CreateLiteralArgument(),
                    s => 
                        s.TryGetInArgumentValue(out var value) 
                            ? _assets?.Value.FirstOrDefault(a => a.Name == value) 
                            : null
                )
                .Build();
        }
    }
}
