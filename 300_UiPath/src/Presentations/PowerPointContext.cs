/*
 * Turns COM errors raised through PowerPoint interop into PowerPointException with messages that
 * depend on the calling context. Each PowerPointContext enum field can carry ContextAttribute
 * entries that pair an interop error code with a resource key. Execute runs a delegate and, on
 * COMException, asks GetMessage for the text. GetMessage reads the attributes on the enum field
 * for that context and picks one whose code matches. It formats that description with any extra
 * arguments and otherwise falls back to the COM exception's own message.
 */
using System;
using System.Runtime.InteropServices;
using System.Linq;
using System.ComponentModel;
using UiPath.Presentations.Properties;

namespace UiPath.Presentations
{
    /// <summary>
    /// AllowMultiple lets one context field map several error codes to different messages;
    /// Description treats the constructor string as a resource key and returns it unchanged when no
    /// resource exists.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
    internal sealed class ContextAttribute : DescriptionAttribute
    {
        /// <summary>
        /// Initializes an instance of the ContextAttribute class.
        /// </summary>
        /// <param name="error">Error code received from the PowerPoint interop.</param>
        /// <param name="description">Error message.</param>
        public ContextAttribute(uint error, string description) : base(description)
        {
            ErrorCode = error;
        }

        /// <summary>
        /// Error code received from the PowerPoint interop.
        /// </summary>
        internal uint ErrorCode { get; }
        
        /// <summary>
        /// Error message.
        /// </summary>
        public override string Description
        {
            // get the exception message from the resources
            get { return UiPath_Presentations.ResourceManager.GetString(DescriptionValue) ?? base.Description; }
        }       
    }

    static class PowerPointContextHelper
    {
        internal static T Execute<T>(Func<T> func, PowerPointContext context, params object[] contextParams)
        {
            try
            {
                return func();
            }
            catch (COMException pptException)
            {
                throw new PowerPointException(GetMessage(pptException, context, contextParams), pptException);
            }
        }

        internal static void Execute(Action action, PowerPointContext context, params object[] contextParams)
        {
            try
            {
                action();
            }
            catch (COMException pptException)
            {
                throw new PowerPointException(GetMessage(pptException, context, contextParams), pptException);
            }
        }

        internal static string GetMessage(this COMException e, PowerPointContext context, params object[] contextParams)
        {
            // The enum value's name selects the field by reflection, so the attributes belong to
            // that specific context member.
            var descriptions = (ContextAttribute[])
                context.GetType().GetField(context.ToString()).GetCustomAttributes(typeof(ContextAttribute), false);
            string result = null;
            // Codes are declared as uint but COMException.ErrorCode is a signed int, so the
            // unchecked cast makes any code at or above 0x80000000 compare as the same negative
            // value.
            var values = descriptions.Where(attr => unchecked((int)attr.ErrorCode) == e.ErrorCode).ToList();
            if (values.Any())
            {
                // When several attributes share the code, the first one returned wins.
                result = values.First().Description;
                // Formatting is skipped without arguments, so a description containing braces is
                // not passed through string.Format needlessly.
                if (contextParams.Length > 0)
                {
                    // format description
                    result = string.Format(result, contextParams);
                }
            }

            // A null result means no attribute matched, and the raw COM message is used instead.
            return result ?? e.Message;
        }
    }
}
