/*
 * Holds one process-wide service resolver that any code can read or replace.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Shell
{
    public static class ApplicationServices
    {
        public static IServiceResolver ServiceResolver { get; set; }
    }
}
