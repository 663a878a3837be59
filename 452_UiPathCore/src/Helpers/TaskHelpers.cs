/*
 * Exposes a completed Task; a new one is created on each read.
 */
using System.Threading.Tasks;

namespace UiPath.Core.Helpers
{
    public static class TaskHelpers
    {
        public static Task CompletedTask => Task.FromResult(0);
    }
}
