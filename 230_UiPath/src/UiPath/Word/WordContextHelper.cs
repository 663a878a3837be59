/*
 * Runs a delegate and turns any COMException it throws into a WordException. The message comes
 * from the ContextAttribute on the given WordContext member whose error code equals the
 * exception's, formatted with the extra parameters, or from the COM message when no attribute
 * matches.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using UiPath.Word.Properties;

namespace UiPath.Word;

[AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = true)]
internal sealed class ContextAttribute : DescriptionAttribute
{
    internal uint ErrorCode { get; }

    public ContextAttribute(uint error, string description) : base(description)
    {
        ErrorCode = error;
    }

    public override string Description =>
        UiPath_Word.ResourceManager.GetString(DescriptionValue) ?? base.Description;
}

internal static class WordContextHelper
{
    internal static T Execute<T>(Func<T> func, WordContext context, params object[] contextParams)
    {
        try
        {
            // Only COM errors are translated; other exceptions propagate unchanged.
            return func.Invoke();
        }
        catch (COMException ex)
        {
            throw new WordException(GetMessage(ex, context, contextParams), ex);
        }
    }

    internal static void Execute(Action action, WordContext context, params object[] contextParams)
    {
        try
        {
            action.Invoke();
        }
        catch (COMException ex)
        {
            throw new WordException(GetMessage(ex, context, contextParams), ex);
        }
    }

    internal static string GetMessage(COMException e, WordContext context, params object[] contextParams)
    {
        // The context must be a named member: for an undefined value, ToString yields a number,
        // GetField returns null and this throws NullReferenceException.
        var contextAttributes =
            (ContextAttribute[])context.GetType().GetField(context.ToString())!.GetCustomAttributes(
                typeof(ContextAttribute), false);

        string message = null;
        // The unsigned code is cast to int so it can be compared with the signed COM ErrorCode;
        // for example, 0x80000000 becomes -2147483648.
        var errors = contextAttributes.Where(attr => (int)attr.ErrorCode == e.ErrorCode);
        if (errors.Any())
        {
            message = errors.First().Description;
            // The first matching attribute wins, and placeholders are filled only when parameters
            // were passed.
            if (contextParams.Length > 0)
                message = string.Format(message, contextParams);
        }

        return message ?? e.Message;
    }
}
