/*
 * Turns COM failures raised during Excel calls into ExcelException with a message chosen by
 * context. Callers pass the work as a delegate, together with a context value and format
 * arguments. On a COMException, GetMessage reads the ContextAttribute entries on the field named
 * by that value, takes the one whose code matches the exception's code and formats its
 * description. If no entry matches, the COM text is kept. Exception types other than COMException
 * pass through unchanged.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using UiPath.Excel;
using UiPath.Excel.Properties;

namespace UiPath.Excel
{
    /// <summary>
    /// AllowMultiple lets one context carry a separate message for each error code.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
    sealed class ContextAttribute : System.ComponentModel.DescriptionAttribute
    {
        internal uint ErrorCode { get; }


        public ContextAttribute(uint error, string description) : base(description)
        {
            ErrorCode = error;
        }

        /// <summary>
        /// The description text is tried first as a resource key. It can therefore be a key into
        /// the localized strings, or literal text that is used as it stands.
        /// </summary>
        public override string Description
        {
            get
            {
                var resourceValue = UiPath_Excel.ResourceManager.GetString(DescriptionValue);
                return resourceValue ?? base.Description;
            }
        }
    }

    static class ExcelContextHelper
    {
        internal static T Execute<T>(Func<T> func, ExcelContext context, params object[] contextParams)
        {
            try
            {
                return func();
            }
            catch (COMException e)
            {
                throw new ExcelException(GetMessage(e, context, contextParams), e);
            }
        }

        internal static void Execute(Action action, ExcelContext context, params object[] contextParams)
        {
            try
            {
                action();
            }
            catch (COMException e)
            {
                throw new ExcelException(GetMessage(e, context, contextParams), e);
            }
        }

        internal static string GetMessage(this COMException e, ExcelContext context, params object[] contextParams)
        {
            ContextAttribute[] attributes = (ContextAttribute[])context.GetType().GetField(context.ToString()).GetCustomAttributes(typeof(ContextAttribute), false);
            string message = null;
            // The uint code is cast to int to match the signed COM error code. When several
            // attributes share a code, the first one wins.
            var selectedAttributes = attributes.Where(attr => (int)attr.ErrorCode == e.ErrorCode);
            if (selectedAttributes.Any())
            {
                message = selectedAttributes.First().Description;
                if (contextParams.Length > 0)
                {
                    // Formatting happens only when arguments are given, so a description
                    // containing braces is left as it is when none are passed.
                    message = string.Format(message, contextParams);
                }
            }

            return message ?? e.Message;
        }
    } 
}
