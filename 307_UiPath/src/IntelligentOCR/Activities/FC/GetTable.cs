/*
 * Reads a named table from a processed document through the engine from the enclosing Scope and
 * returns it as a DataTable. The document and table name are checked synchronously, and the engine
 * call runs on a worker thread. SetResult copies the table the engine returns into Result.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using System.Data;
using UiPath.IntelligentOCR.FC;

namespace UiPath.IntelligentOCR.Activities.FC
{
    [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.GetTableNameDisplayName))]
    [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.GetTableDescription))]
    public class GetTable : FCActivity<DataTable>
    {
        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.DocumentNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.InputDocumentDescription))]
        public InArgument<FCDocument> Document { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Input))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.TableNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.TableNameDescription))]
        public InArgument<string> Name { get; set; }

        [LocalizedCategory(nameof(Properties.UiPath_IntelligentOCR_Activities.Output))]
        [LocalizedDisplayName(nameof(Properties.UiPath_IntelligentOCR_Activities.ResultNameDisplayName))]
        [LocalizedDescription(nameof(Properties.UiPath_IntelligentOCR_Activities.TableResultDescription))]
        public OutArgument<DataTable> Result { get; set; }

        protected override Task<DataTable> ExecuteAsync(AsyncCodeActivityContext context, FCInstance instance, CancellationToken ct)
        {
            FCDocument document = Document.Get(context);
            string tableName = Name.Get(context);

            // A null document fails before any work is scheduled, so the engine is never called
            // with it.
            if (document == null)
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.InvalidInputDocumentException);
            }

            // Null or empty table names are rejected here. A whitespace-only name passes this
            // check and reaches the engine.
            if (string.IsNullOrEmpty(tableName))
            {
                throw new ArgumentException(Properties.UiPath_IntelligentOCR_Activities.TableNameException);
            }

            // The token from the base class is passed to the engine with the document and name.
            return Task.Run(() =>
            {
                DataTable table = instance.GetTable(document, tableName, ct);
                return table;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, DataTable result)
        {
            Result.Set(context, result);
        }
    }
}
