/*
 * Revalidates the workflow when the taxonomy file changes: it watches the relative
 * DocumentProcessing directory, filtered to taxonomy.json, both split from one path.
 */
using System.IO;
using System.Windows.Threading;

namespace UiPath.IntelligentOCR.Activities.FileSystemWatchers
{
    internal class ValidateWorkflowTaxonomyFileWatcher : ValidateWorkflowFileWatcher
    {
        public ValidateWorkflowTaxonomyFileWatcher(System.Activities.Presentation.ActivityDesigner designer, Dispatcher dispatcher)
            : base(designer, dispatcher, Path.GetDirectoryName("DocumentProcessing\\taxonomy.json"), Path.GetFileName("DocumentProcessing\\taxonomy.json"))
        {
        }
    }
}
