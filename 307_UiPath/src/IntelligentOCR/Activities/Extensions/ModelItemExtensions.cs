/*
 * Designer-side helpers that read data from the activity instance behind a ModelItem: its
 * persistence id, its display name, and its extractor or classifier capabilities.
 */
using System.Linq;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

namespace UiPath.IntelligentOCR.Activities.Extensions
{
    internal static class ModelItemExtensions
    {
        /// <summary>
        /// The cast throws if the current value does not implement T.
        /// </summary>
        public static string GetPersistenceId<T>(this System.Activities.Presentation.Model.ModelItem modelItem)
            where T : UiPath.DocumentProcessing.Contracts.IPersistedActivity =>
            ((T)modelItem.GetCurrentValue()).PersistenceId;

        public static string GetActivityName(this System.Activities.Presentation.Model.ModelItem modelItem) => modelItem.Properties["DisplayName"]?.ComputedValue.ToString();

        /// <summary>
        /// Items that are not providers yield an empty array rather than null;
        /// ConfigureAwait(false) lets the continuation run off the caller's context.
        /// </summary>
        internal static async Task<ExtractorDocumentTypeCapabilities[]> GetCapabilities(this System.Activities.Presentation.Model.ModelItem item)
        {
            if (item.GetCurrentValue() is ICapabilitiesProvider provider)
            {
                return await provider.GetCapabilities().ConfigureAwait(false);
            }

            return Enumerable.Empty<ExtractorDocumentTypeCapabilities>().ToArray();
        }

        /// <summary>
        /// Same pattern as GetCapabilities, applied to classifier capabilities.
        /// </summary>
        internal static async Task<ClassifierDocumentTypeCapability[]> GetClassifierCapabilities(this System.Activities.Presentation.Model.ModelItem item)
        {
            if (item.GetCurrentValue() is IClassifierCapabilitiesProvider provider)
            {
                return await provider.GetCapabilities().ConfigureAwait(false);
            }

            return Enumerable.Empty<ClassifierDocumentTypeCapability>().ToArray();
        }
    }
}
