/*
 * Appends text to the Word document held by the interop base class on a background task, followed
 * by a line break unless NewLine is turned off.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities
{
    public class WordAppendText : WordInteropActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TextDisplayName")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("NewLineDisplayName")]
        [DefaultValue(true)]
        public bool NewLine { get; set; }

        public WordAppendText()
        {
            NewLine = true;
        }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
        {
            // Read before the task starts, while the activity context can still be used.
            var text = Text.Get(context);
            return TaskUtilities.StartNew(() =>
            {
                AppendTextInternal(Document, text, NewLine);
                return (object)null;
            });
        }

        internal static void AppendTextInternal(WordDocument wordDocument, string text, bool newLine)
        {
            if (!newLine)
            {
                wordDocument.WriteText(text);
                return;
            }

            wordDocument.WriteLnText(text);
        }
    }
}
