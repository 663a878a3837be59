/*
 * Base for asynchronous Excel code activities that offers an ExcelActivitiesControllerInit
 * extension by default before the base class caches its own metadata.
 */
using System.Activities;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    public abstract class ExcelBusinessActivity : AsyncTaskCodeActivity
    {
        protected ExcelBusinessActivity() : base()
        {
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            metadata.AddDefaultExtensionProvider(() => new ExcelActivitiesControllerInit());
            base.CacheMetadata(metadata);
        }
    }
}
