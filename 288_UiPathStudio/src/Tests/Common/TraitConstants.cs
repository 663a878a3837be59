/*
 * Trait names for tests, each equal to its own identifier through nameof.
 */
namespace UiPath.Studio.Tests.Common
{
    public static class TraitConstants
    {
        public const string Category = nameof(Category);
        public const string LongRunning = nameof(LongRunning);
    }
}
