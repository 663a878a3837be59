/*
 * Adapts a classifier activity's designer model item to IClassifierProxy, so the classification
 * designer can read its identity and capabilities. Id and Name are read once, when FromModelItem
 * builds the proxy. Capabilities and the provider flag are read from the model item on each call.
 */
using System.Activities.Presentation.Model;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers
{
	/// <summary>
	/// T selects which persisted activity type the persistence Id is read for.
	/// </summary>
	internal class ClassifierProxy<T> : IClassifierProxy where T : IPersistedActivity
	{
		private readonly ModelItem _modelItem;

		private ClassifierProxy(ModelItem modelItem)
		{
			Check.NotNull(modelItem, nameof(modelItem));
			_modelItem = modelItem;
			Id = _modelItem.GetPersistenceId<T>();
			Name = _modelItem.GetActivityName();
		}

		public string Id { get; }

		public string Name { get; }

		public Task<ClassifierDocumentTypeCapability[]> GetCapabilitiesAsync() => _modelItem.GetClassifierCapabilities();

		/// <summary>
		/// Yields false when the current activity is not an IClassifierCapabilitiesProvider,
		/// because the null result defaults to false.
		/// </summary>
		public bool ProvidesCapabilities => ((_modelItem.GetCurrentValue() as IClassifierCapabilitiesProvider)?.ProvidesCapabilities()).GetValueOrDefault();

		/// <summary>
		/// The constructor is private, so this factory is the only way to get a proxy, and it hands
		/// it back as the interface.
		/// </summary>
		public static IClassifierProxy FromModelItem(ModelItem modelItem)
		{
			Check.NotNull(modelItem, nameof(modelItem));
			return new ClassifierProxy<T>(modelItem);
		}
	}
}
