/*
 * Exposes two code templates stored as embedded resources. Each is read on first access through a
 * thread-safe Lazy and then served as a cached string.
 */
using System;
using System.IO;
using System.Threading;

namespace UiPath.StudioCommon.CustomEntities
{
    public static class Templates
    {
        private static readonly Lazy<string> _lazyTypedDataRow = new Lazy<string>(LoadTypedDataRowResource, LazyThreadSafetyMode.ExecutionAndPublication);

        private static string LoadResource(string fileName)
        {
            using Stream resourceStream = typeof(Templates).Assembly.GetManifestResourceStream(fileName + ".scriban-cs");
            if (resourceStream == null)
            {
                throw new FileNotFoundException("Missing template resource: " + fileName);
            }

            using var streamReader = new StreamReader(resourceStream);
            // The whole resource is read into one string, and both the stream and the reader are
            // disposed when the method returns.
            return streamReader.ReadToEnd();
        }


        private static string LoadTypedDataRowResource()
        {
            return LoadResource("TypedDataRow");
        }


        private static string LoadTypedDataTableResource()
        {
            return LoadResource("TypedDataTable");
        }


        private static readonly Lazy<string> _lazyTypedDataTable = new Lazy<string>(LoadTypedDataTableResource, LazyThreadSafetyMode.ExecutionAndPublication);

        public static string TypedDataRow => _lazyTypedDataRow.Value;

        public static string TypedDataTable => _lazyTypedDataTable.Value;
    }
}
