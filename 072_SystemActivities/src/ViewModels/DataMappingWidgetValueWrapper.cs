/*
 * Holds a data-mapping widget's input argument together with the names of the fields that were
 * cleared.
 */
using System.Activities.XamlIntegration;

namespace System.Activities.ViewModels
{
    public class DataMappingWidgetValueWrapper
    {
        public InArgument Value { get; set; }
        public string[] ClearedFields { get; set; }
    }
}
