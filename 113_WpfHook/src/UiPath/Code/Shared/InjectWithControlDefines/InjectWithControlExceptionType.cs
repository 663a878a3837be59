/*
 * Lists outcome codes where zero means no exception and each nonzero value names one distinct
 * failure.
 */
namespace UiPath.Code.Shared.InjectWithControlDefines
{
    internal enum InjectWithControlExceptionType
    {
        NoException = 0,
        InvalidControl = 1,
        CannotFindAssembly = 2,
        CannotFindType = 3,
        CannotFindMethod = 4,
        InvalidFirstArgument = 5,
        FunctionSignatureUnmatch = 6,
    }
}
