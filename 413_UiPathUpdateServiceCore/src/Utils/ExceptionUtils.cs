/*
 * Extension helpers that log exceptions, flatten exception chains into text, and shorten strings
 * to a byte budget or to a word boundary.
 */
using System.Text;

namespace UiPath.UpdateService.Core.Utils
{
    internal static class ExceptionUtils
    {
        public static void Trace(this Exception e)
        {
            System.Diagnostics.Trace.TraceError(e.Message);
        }
        public static readonly int MaxLiteDbStringInBytes = 1021;
        public static string TruncateStringToNrBites(this string stringInput, int bytesCount)
        {
            // Keeps the longest prefix whose UTF-16 size fits. Most characters take 2 bytes, so a
            // 1021-byte budget keeps 510 characters.
            var result = new string(stringInput.TakeWhile((c, i) => Encoding.Unicode.GetByteCount(stringInput[..(i + 1)]) <= bytesCount).ToArray());
            return result;
        }

        public static string GetExceptionMessages(this Exception e, string msgs = "")
        {
            if (e == null)
                return string.Empty;

            // A non-empty msgs replaces the exception's own message. The recursive call passes no
            // msgs, so each inner message is appended after an InnerException label.
            if (msgs == "")
                msgs = e.Message;

            if (e.InnerException != null)
                msgs += "\r\nInnerException: " + GetExceptionMessages(e.InnerException);

            return msgs;
        }

        public static string FlattenedMessage(this Exception e, string msgs = "")
        {
            if (e == null)
            {
                return string.Empty;
            }

            // Recursive calls pass no msgs, so each nested exception also gets its own type line.
            // A null inner exception contributes nothing and ends the recursion.
            if (msgs == string.Empty)
            {
                msgs = $"ExceptionType: {e.GetType()}{Environment.NewLine}";
            }

            if (e is AggregateException aggExc)
            {
                // The aggregate's own message is written only when it has no inner exception. Each
                // inner exception is then flattened in order.
                msgs += aggExc.InnerException == null ? aggExc.Message + Environment.NewLine : String.Empty;

                msgs += aggExc.InnerExceptions.Aggregate(string.Empty, (result, c) => result += FlattenedMessage(c));
            }
            else
            {
                msgs += e.Message + Environment.NewLine + FlattenedMessage(e.InnerException);
            }

            return msgs;
        }

        public static string TruncateAtWord(this string value, int maxLength, string ellipse = "...")
        {
            var workString = value?.Trim();

            if (string.IsNullOrEmpty(workString) || maxLength < ellipse.Length)
            {
                return ellipse;
            }

            if (workString.Length <= maxLength)
            {
                return value;
            }

            var delimiters = new[] { ' ', ',', '.' };
            // For example, "hello world again" with maxLength 10 starts at index 11. Since 11+3
            // exceeds 10, the search moves back to index 5 and returns "hello...".
            var trimmedLength = workString.LastIndexOfAny(delimiters);

            //search for the last possible trim where the string + ellipse is within the max length
            while (trimmedLength >= 0 && trimmedLength + ellipse.Length > maxLength)
            {
                trimmedLength = value[..trimmedLength].Trim().LastIndexOfAny(delimiters);
            }

            //if there is still some trim available 
            if (trimmedLength > 0)
            {
                return value[..trimmedLength] + ellipse;
            }

            // When no delimiter fits, the text is cut hard to leave room for the ellipsis.
            return value[..(maxLength - ellipse.Length)] + ellipse;
        }
    }
}
