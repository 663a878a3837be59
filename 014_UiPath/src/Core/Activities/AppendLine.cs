/*
 * Appends a text argument to a file on a background delegate that BeginExecute starts and
 * EndExecute joins. The encoding is the named one if given, or otherwise the one FindEncoding
 * infers from the file's byte order mark. If the file already has content beyond a bare byte order
 * mark, the text gets a leading newline so it starts on its own line. The write itself goes
 * through Retry.Do.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// UiPath.Core.Activities.AppendLine
    /// </summary>
    public class AppendLine : AsyncCodeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> FileName { get; set; }

        [Category("File")]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        #region Protected Methods
        /// <summary>
        /// Runs off the workflow thread. A blank or whitespace-only encoding name falls back to
        /// detecting the encoding from the file itself.
        /// </summary>
        protected void ExecuteAsync(string fileName, string text, string encodingStr)
        {
            Encoding encoding;
            if (!String.IsNullOrWhiteSpace(encodingStr))
            {
                // The name is trimmed first, so " utf-8 " resolves like "utf-8". An unknown name
                // throws here, and the error surfaces from EndExecute.
                encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
            }
            else
            {
                encoding = FindEncoding(fileName);
            }

            //if file exists and is not empty, start the text on a new line
            if (System.IO.File.Exists(fileName) && !IsEmptyFile(fileName, encoding))
            {
                // For example, a file holding "a" with text "b" ends up as "a", a newline, then
                // "b". A new or empty file just gets "b" with no leading newline.
                text = Environment.NewLine + text;
            }

            // Up to three attempts, 50 ms apart, so a briefly locked file can still be written.
            // After the third failure an AggregateException is thrown.
            Retry.Do(() =>
                System.IO.File.AppendAllText(fileName, text, encoding),
                timeoutMS: 50,
                retryCount: 3
            );         
        }


        /// <summary>
        /// All arguments are read here, while the context is valid, and captured by the delegate
        /// for the background run.
        /// </summary>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            string encoding = Encoding.Get(context);
            string fileName = FileName.Get(context);
            string text = Text.Get(context);
            Action action = () =>
            {
                ExecuteAsync(fileName, text, encoding);
            };
            // The delegate is stored so that EndExecute can call EndInvoke on the same instance.
            context.UserState = action;
            return action.BeginInvoke(callback, state);
        }


        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var action = (Action)context.UserState;
            // EndInvoke rethrows any exception raised inside ExecuteAsync, so failures reach the
            // workflow.
            action.EndInvoke(result);
        }
        #endregion

        #region Private functions
        /// <summary>
        /// Treats a file as empty when its length is zero or equals the byte order mark size of the
        /// chosen encoding: 3 bytes for UTF-8, 2 for either UTF-16 variant.
        /// </summary>
        private static bool IsEmptyFile(string fileName, Encoding fileEncoding)
        {
            //file length in bytes
            long emptyFileLength = new FileInfo(fileName).Length;
            if (emptyFileLength == 0)
            {
                return true;
            }
            else
            {
                //UTF-8/16BE/16LE files contain its ecoding token as first bytes -> empty file, but with a length of 3(UTF-8)/2(UTF-16) bytes
                //check if is empty file and return true in that case
                bool isEmpty = (fileEncoding == System.Text.Encoding.UTF8 && emptyFileLength == 3) || 
                    (fileEncoding == System.Text.Encoding.BigEndianUnicode && emptyFileLength == 2) ||
                        (fileEncoding == System.Text.Encoding.Unicode && emptyFileLength == 2);
                return isEmpty;
            }
        }

        /// <summary>
        /// A missing file gives UTF-8, and the two UTF-16 marks give their matching encodings. Any
        /// other leading bytes are treated as UTF-8.
        /// </summary>
        private static Encoding FindEncoding(string fileName)
        {
            if (!File.Exists(fileName))
            {
                // A missing file gets UTF-8, and AppendAllText then creates it with a byte order
                // mark.
                return System.Text.Encoding.UTF8;
            }

            var byteOrderMark = new byte[4];
            using (var file = new FileStream(fileName, FileMode.Open))
            {
                Retry.Do(() => file.Read(byteOrderMark, 0, 4), timeoutMS: 50, retryCount: 3);
                file.Close();
            }

            Encoding encoding = null;
            if (byteOrderMark == null || byteOrderMark.Length == 0)
                return System.Text.Encoding.Default;

            switch (byteOrderMark[0])
            {
                //EF BB BF
                case 0xEF:
                    if (byteOrderMark.Length >= 3 &&
                        byteOrderMark[1] == 0xBB &&
                        byteOrderMark[2] == 0xBF)
                        encoding = System.Text.Encoding.UTF8;
                    break;

                //FE FF
                case 0xFE:
                    if (byteOrderMark[1] == 0xFF)
                        encoding = System.Text.Encoding.BigEndianUnicode;
                    break;

                //FF FE
                case 0xFF:
                    if (byteOrderMark[1] == 0xFE)
                        encoding = System.Text.Encoding.Unicode;
                    break;

                default:
                    encoding = System.Text.Encoding.UTF8;
                    break;
            }
            return encoding ?? System.Text.Encoding.UTF8;
        }
        #endregion
    }
}
