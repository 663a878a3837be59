/*
 * Builds the dispatcher chain: an outer adapter around a PDF dispatcher, which wraps the adapter
 * that calls the table processor.
 */
using UiPath.TorvaVio.ValidationStation.Contracts;

namespace UiPath.TorvaVio.ValidationStation.Integration.TableProcessing
{
    internal static class TableProcessingDispatcherFactory
    {
        public static ITableProcessingDispatcher Create()
        {
            return new TableDispatcherAdapter(new PDF.PdfTableProcessingDispatcher(new TableProcessorAdapter()));
        }
    }
}
