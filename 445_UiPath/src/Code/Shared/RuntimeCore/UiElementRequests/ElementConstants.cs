/*
 * Holds a 60000 ms (60 s) default timeout and the inject-and-run JS result codes, with FAIL at 0
 * and SUCCESS at 1.
 */
using UiPath.CodeGenerator.Annotations.GeneratorSettings;

namespace UiPath.Code.Shared.RuntimeCore.UiElementRequests
{
    [GeneratorIgnore]
    static class ElementConstants
    {
        public const ulong DefaultTimeoutMs = 60000UL;
    }

    enum InjectAndRunJsReturnCode
    {
        FAIL = 0,
        SUCCESS,
        NOT_SUPPORTED,
        JS_SYNTAX_ERROR
    }
}
