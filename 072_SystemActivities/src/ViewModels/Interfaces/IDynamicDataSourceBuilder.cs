/*
 * Supplies data sources for searches, with optional features advertised by name through
 * SupportsFeature. FindSelection maps stored values back to selections by fetching the whole
 * source, and it works only for implementers that report FindFeature.
 */
using System.Activities.DesignViewModels;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace System.Activities.ViewModels.Interfaces
{
    public interface IDynamicDataSourceBuilder
    {
        public const string FindFeature = nameof(FindFeature);
        public const string OptionsV1Feature = nameof(OptionsV1Feature);

        /// <summary>
        /// Defaults to false, so an implementer must override this before FindSelection works.
        /// </summary>
        bool SupportsFeature(string feature) => false;

        IDataSourceConfig? GetCurrentConfig() => default;

        [Obsolete]
        ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, CancellationToken ct = default);

        /// <summary>
        /// The default ignores skip and forwards to the obsolete overload.
        /// </summary>
        ValueTask<IDataSource> GetDynamicDataSourceAsync(string searchText, int limit, int skip, CancellationToken ct = default) => GetDynamicDataSourceAsync(searchText, limit, ct);

        async ValueTask<object?> FindSelection(string[] values)
        {
            // The feature check comes before the null check, so even null values throw when the
            // feature is missing.
            if (!SupportsFeature(FindFeature))
            {
                throw new NotSupportedException(FindFeature);
            }

            if (values is null)
            {
                return null;
            }

            // Empty search text, int.MaxValue limit and skip 0 request every item.
            var dataSource = await GetDynamicDataSourceAsync(string.Empty, int.MaxValue, 0);
            // For a single-choice source only the first value counts; an empty array passes null.
            return dataSource.IsMultipleChoice ? dataSource.FindMultipleSelection(values) : dataSource.FindSingleSelection(values.FirstOrDefault());
        }
    }
}
