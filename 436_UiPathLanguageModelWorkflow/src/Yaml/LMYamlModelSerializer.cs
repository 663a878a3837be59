/*
 * Builds the YAML serializer for workflow models. Property names get a lowercased first letter,
 * every ParameterModel is written through ParameterModelYamlTypeConverter, and null values and
 * empty collections are left out.
 */
using UiPath.LanguageModel.Workflow.Models;
using YamlDotNet.Serialization;

namespace UiPath.LanguageModel.Workflow.Yaml
{
    internal class LMYamlModelSerializer
    {
        public static YamlDotNet.Serialization.ISerializer CreateYamlSerializer()
        {
            return new YamlDotNet.Serialization.SerializerBuilder()
                 .WithNamingConvention(new LMYamlNamingConvention())
                 .WithTypeConverter(new ParameterModelYamlTypeConverter())
                 .ConfigureDefaultValuesHandling(DefaultValuesHandling.OmitNull | DefaultValuesHandling.OmitEmptyCollections)
                 .Build();
        }
    }

}
