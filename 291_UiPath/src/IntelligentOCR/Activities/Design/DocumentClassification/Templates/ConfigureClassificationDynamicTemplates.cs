using System.Windows;
using System.Windows.Markup;
using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.IntelligentOCR.Activities.Design.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentClassification.Templates
{
	internal class ConfigureClassificationDynamicTemplates
	{
		/// <summary>
		/// Create the dynamic cell template of a classifier column.
		/// The cell is bound to the classifier configuration for the given classifier ID.
		/// </summary>
		public static DataTemplate CreateDocumentTypeCellTemplate(string classifierId)
		{
			Check.NotEmpty(classifierId, nameof(classifierId));
			const string template = @"<DataTemplate>
                    <ContentControl Content=""{Binding ClassifierConfig[${Id}]}""
                                    ContentTemplate=""{DynamicResource ClassifierColumnCellTemplate}"" 
                                    KeyboardNavigation.IsTabStop=""False""/>
                  </DataTemplate>";

			// The ID is inserted as plain text into the binding path, where it becomes the key of
			// the ClassifierConfig indexer for this cell.
			return (DataTemplate)XamlReader.Parse(template.Replace("${Id}", classifierId), TemplateUtils.CreateGenericParserContext());
		}
	}
}
