/*
 * Wraps a workflow designer ModelItem as an IExtractorProxy. It reads the item's persistence id
 * for type T and its activity name once, when created, and forwards capability queries to the
 * item. Instances come from FromModelItem, since the constructor is private.
 */
using UiPath.TorvaVio.Utils;
using System.Threading.Tasks;

using UiPath.DocumentProcessing.Contracts;

using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.DocumentProcessing.Contracts.DataExtraction;

using ModelItem = System.Activities.Presentation.Model.ModelItem;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors
{
    internal class ExtractorProxy<T> : IExtractorProxy where T : IPersistedActivity
    {
        public string Id { get; }
        public string Name { get; }
        private readonly ModelItem _modelItem;

        private ExtractorProxy(ModelItem modelItem)
        {
            Check.NotNull(modelItem, nameof(modelItem));
            _modelItem = modelItem;
            Id = _modelItem.GetPersistenceId<T>();
            Name = _modelItem.GetActivityName();
        }

        public Task<ExtractorDocumentTypeCapabilities[]> GetCapabilitiesAsync()
        {
            return this._modelItem.GetCapabilities();
        }

        public bool ProvidesCapabilities
        {
            get
            {
                // Yields true only when the item's current value implements ICapabilitiesProvider
                // and that provider reports true; any other value, including null, gives false.
                return (this._modelItem.GetCurrentValue() as ICapabilitiesProvider)?.ProvidesCapabilities() == true;
            }
        }

        public static IExtractorProxy FromModelItem(ModelItem modelItem)
        {
            Check.NotNull(modelItem, nameof(modelItem));

            return new ExtractorProxy<T>(modelItem);
        }
    }
}
