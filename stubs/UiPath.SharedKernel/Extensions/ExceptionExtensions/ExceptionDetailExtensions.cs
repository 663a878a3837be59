// Stand-in for the shared-kernel library's exception extensions: written from the callers
// (log messages), it renders an exception and its inner exceptions as one text.
using System;
using System.Text;

namespace UiPath.SharedKernel.Extensions.ExceptionExtensions
{
    public static class ExceptionDetailExtensions
    {
        public static string ToExceptionDetailString(this Exception exception)
        {
            var text = new StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (text.Length > 0)
                {
                    text.AppendLine(" ---> ");
                }

                text.Append(current.GetType().FullName).Append(": ").AppendLine(current.Message);
                if (current.StackTrace != null)
                {
                    text.AppendLine(current.StackTrace);
                }
            }

            return text.ToString();
        }
    }
}
