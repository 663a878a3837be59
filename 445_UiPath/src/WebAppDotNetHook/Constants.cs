/*
 * Holds shared strings: the key "readystate", plus "1" and "0" as the true and false attribute
 * values.
 */
using UiPath.Code.Shared;

namespace UiPath.WebAppDotNetHook
{
    static class Constants
    {
        public const string ReadyState = "readystate";

        public const string AttrValueTrue = "1";
        public const string AttrValueFalse = "0";
    }
}
