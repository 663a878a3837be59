/*
 * Reads a whole text file on a background delegate that BeginExecute starts and EndExecute
 * finishes; EndExecute writes the text to Content. The read goes through Retry.Do, so a briefly
 * locked file gets up to three attempts 50 ms apart.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Text;

namespace UiPath.Core.Activities
{
    public class ReadTextFile : AsyncCodeActivity
    {
        [Category("File")]
        [RequiredArgument]
        public InArgument<string> FileName { get; set; }

        [Category("File")]
        [DefaultValue(null)]
        public InArgument<string> Encoding { get; set; }

        [Category("Output")]
        public OutArgument<string> Content { get; set; }

        #region Protected Methods

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            string encoding = Encoding.Get(context);
            string fileName = FileName.Get(context);

            Func<string> func = () =>
            {
                return ExecuteAsync(fileName, encoding);
            };

            // The delegate is kept in UserState so that EndExecute can call EndInvoke on it and
            // obtain the string.
            context.UserState = func;
            return func.BeginInvoke(callback, state);
        }

        protected string ExecuteAsync(string fileName, string encodingStr)
        {
            string fileContent =  Retry.Do(() =>
            {

                if (!String.IsNullOrWhiteSpace(encodingStr))
                {
                    // The encoding name is trimmed and resolved on every attempt. An unknown name
                    // fails all three attempts and ends in an AggregateException.
                    Encoding encoding = System.Text.Encoding.GetEncoding(encodingStr.Trim());
                    return System.IO.File.ReadAllText(fileName, encoding);
                }
                else
                {
                    // Without a name, ReadAllText honours a byte order mark and otherwise decodes
                    // as UTF-8.
                    return System.IO.File.ReadAllText(fileName);
                }
            }, timeoutMS: 50, retryCount: 3);
            return fileContent;
        }

        
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var func = (Func<string>)context.UserState;
            var fileContent = func.EndInvoke(result);
            Content.Set(context, fileContent);
        }
        #endregion
    }
}
