/*
 * Exception thrown when tokenization fails, carrying a caller-supplied code and a message
 * formatted with the invariant culture. Details builds an indented, multi-line dump of the
 * exception's type, message and stack trace, then recurses into inner exceptions with deeper
 * indentation, and ToString returns that dump.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    [Serializable]
    internal sealed class TokenizationException : InvalidOperationException
    {
        private const string ErrorCode = "Tokenization";
        public string Code { get; }

        /// <summary>
        /// Rebuilt on every access, since it formats the whole exception chain each time.
        /// </summary>
        public string Details => FormatStackTrace(this);

        public TokenizationException(Exception originalException, string code, string message, params object[] args)
            : base(InvariantFormat(message, args), originalException)
        {
            this.Code = code;
        }

        private static string InvariantFormat(string format, params object[] args)
        {
            Check.NotEmpty(format, nameof(format));

            // The invariant culture keeps output independent of the thread culture, so 1.5 is
            // written as "1.5" and never as "1,5".
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }

        private static string FormatStackTrace(Exception exception, int indent = 2)
        {
            var builder = new StringBuilder();
            var aggregateException = exception as AggregateException;
            // Indent 2 gives four spaces; each nesting level adds 2 to the indent, which adds four
            // more spaces.
            var pad = new string(' ', (indent * 2));
            // An aggregate writes only its header and then its inner exceptions, not its own stack
            // trace.
            if (aggregateException != null)
            {
                builder.AppendFormat("{0}{1}: {2}" + System.Environment.NewLine, pad, exception.GetType().Name, exception.Message);
                foreach (var innerException in aggregateException.InnerExceptions)
                {
                    builder.AppendLine(FormatStackTrace(innerException, indent + 2));
                }
            }
            else
            {
                builder.AppendFormat("{0}{1}: {2}" + System.Environment.NewLine, pad, exception.GetType().Name, exception.Message);
                if (exception.StackTrace != null)
                {
                    // Splitting on '\n' and trimming removes any trailing '\r', and blank lines
                    // are dropped before each frame is indented.
                    var lines = exception.StackTrace
                        .Split('\n')
                        .Where(l => !string.IsNullOrWhiteSpace(l))
                        .Select(l => pad + l.Trim());
                    builder.AppendLine(string.Join(System.Environment.NewLine, lines));
                }
                else
                {
                    builder.AppendLine(pad + "[No Stacktrace]");
                }

                if (exception.InnerException != null)
                {
                    builder.AppendLine(FormatStackTrace(exception.InnerException, indent + 2));
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns the full nested dump, so logging this exception shows every inner exception with
        /// its stack trace.
        /// </summary>
        public override string ToString()
        {
            return Details;
        }
    }
}
