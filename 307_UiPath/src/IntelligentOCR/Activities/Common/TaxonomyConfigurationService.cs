/*
 * Reads and writes a configuration object kept as a serialized string in the TaxonomyConfiguration
 * property of a designer model item, and runs both operations on a dispatcher. GetConfiguration
 * blocks until the value is deserialized on the dispatcher thread. SetConfiguration only queues
 * the write and returns before it happens.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Windows.Threading;
using UiPath.TorvaVio.Utils;
using UiPath.IntelligentOCR.Activities.Configuration;

namespace UiPath.IntelligentOCR.Activities.Common
{
    internal class TaxonomyConfigurationService<T> : IConfigurationService<T>
    {
        private readonly Func<ModelItem> _getModelItem;
        private readonly Dispatcher _dispatcher;

        public TaxonomyConfigurationService(WorkflowViewElement workflowViewElement)
        {
            _dispatcher = workflowViewElement.Dispatcher;
            _getModelItem = () => workflowViewElement.ModelItem;
        }

        public TaxonomyConfigurationService(Func<ModelItem> getModelItem)
        {
            _getModelItem = getModelItem;
            // Uses the dispatcher of whichever thread calls this constructor.
            _dispatcher = Dispatcher.CurrentDispatcher;
        }

        public T GetConfiguration()
        {
            return _dispatcher.Invoke(() =>
                                          SerializationUtils.DeserializeFromString<T>((string)_getModelItem()
                                                                                       .Properties["TaxonomyConfiguration"].ComputedValue));
        }

        public void SetConfiguration(T configuration)
        {
            // Serialization also runs later on the dispatcher, so changes made to configuration
            // after this call can still end up in the stored string.
            _dispatcher.BeginInvoke(new Action(() =>
            {
                _getModelItem().Properties["TaxonomyConfiguration"]
                                    .SetValue(SerializationUtils.SerializeToString(configuration));
            }));
        }
    }
}
