/*
 * An exception for Excel work. The COMException constructor replaces the COM text with a localized
 * table-missing or range-missing message for two specific error codes, and keeps the COM message
 * for any other code. The other constructors take the message as given or copy it from the inner
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    [Serializable]
    public class ExcelException : Exception
    {
        public ExcelException(string message) : base(message)
        {
        }

        /// <summary>
        /// Reads innerException.Message, so a null innerException throws before construction
        /// completes.
        /// </summary>
        public ExcelException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        public ExcelException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public ExcelException(COMException innerException) 
            : base(CustomExceptionMessage(innerException), innerException)
        {
        }

        private static string CustomExceptionMessage(COMException exception)
        {
            if (exception.ErrorCode == -2147352565)
            {
                return UiPath_Excel.TableDoesNotExist;
            }

            if (exception.ErrorCode == -2146827284)
            {
                return UiPath_Excel.RangeDoesNotExistException;
            }

            return exception.Message;
        }

        protected ExcelException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
        
    }
}
