/*
 * Registers the wrapper target under the name that configurations use to reference it.
 */
using NLog.Targets;

namespace UiPath.TestManagementHub.WebAPI.NLog
{
    public static class NLogExtensions
    {
        public static void Register()
        {
            Target.Register("ExceptionTranslatorWrapper", typeof(ExceptionTranslatorTarget));
        }
    }
}
