/*
 * Creates, in code, the cell template for one extractor column, bound to that extractor's entry in
 * the row's ExtractorConfig.
 */
using System.Windows;
using System.Windows.Markup;
using UiPath.TorvaVio.Utils;


using TemplateUtils = UiPath.IntelligentOCR.Activities.Design.Utils.TemplateUtils;


namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureExtractors.Templates
{
    internal class ConfigureExtractionDynamicTemplates
    {
        public static DataTemplate CreateFieldCellTemplate(string extractorId)
        {
            Check.NotEmpty(extractorId, nameof(extractorId));
            // The id is spliced into the binding path, so id "abc" yields ExtractorConfig[abc].
            // The inner template is resolved at runtime through DynamicResource, and the wrapper
            // is kept out of the tab order.
            return (DataTemplate)XamlReader.Parse(@"<DataTemplate>
                    <ContentControl Content=""{Binding ExtractorConfig[" + extractorId + @"]}""
                                    ContentTemplate=""{DynamicResource ExtractorColumnCellTemplate}""
                                    KeyboardNavigation.IsTabStop=""False"" />
                  </DataTemplate>", TemplateUtils.CreateGenericParserContext()
            );
        }
    }
}
