using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts.Classification;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.ConfigureClassifiers
{
	/// <summary>
	/// A classifier as the classification configuration window sees it: its persistence ID, its
	/// display name and the document types it can classify.
	/// </summary>
	internal interface IClassifierProxy
	{
		string Id { get; }

		string Name { get; }

		bool ProvidesCapabilities { get; }

		Task<ClassifierDocumentTypeCapability[]> GetCapabilitiesAsync();
	}
}
