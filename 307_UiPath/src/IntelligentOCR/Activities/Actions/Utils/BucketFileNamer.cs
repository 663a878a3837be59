/*
 * Builds storage paths for one task's files. Each instance fixes a subfolder under the given
 * bucket folder: a fresh GUID, unless a subfolder builder is supplied. Every getter joins that
 * subfolder with either a fixed file name or the document's own file name.
 */
using System;
using System.IO;

namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    internal class BucketFileNamer : IBucketFileNamer
    {
        private readonly string _taskFolderPath;

        public BucketFileNamer(string bucketFolderPath)
        {
            _taskFolderPath = Path.Combine(bucketFolderPath, Guid.NewGuid().ToString());
        }

        internal BucketFileNamer(string bucketFolderPath, Func<string> subfolderBuilder)
        {
            // The builder is invoked once here, so every path from this instance shares the
            // subfolder it returns.
            _taskFolderPath = Path.Combine(bucketFolderPath, subfolderBuilder.Invoke());
        }

        public string GetDocumentBucketPath(string documentPath)
        {
            // Only the file name is kept, so "C:\in\scan.pdf" becomes
            // "<bucket>\<subfolder>\scan.pdf".
            return GetPathFor(Path.GetFileName(documentPath));
        }

        public string GetEncodedDocumentBucketPath() => GetPathFor("encoded.txt");
        public string GetTextBucketPath() => GetPathFor("text.txt");
        public string GetDomBucketPath() => GetPathFor("dom.json");
        public string GetTaxonomyBucketPath() => GetPathFor("taxonomy.json");
        public string GetInputResultsBucketPath() => GetPathFor("input_results.json");
        public string GetOutputResultsBucketPath() => GetPathFor("output_results.json");
        public string GetExtractorPayloadsBucketPath() => GetPathFor("extractor_payloads.json");

        private string GetPathFor(string arg)
        {
            return Path.Combine(_taskFolderPath, arg);
        }
    }
}
