/*
 * Framework info whose shared Default instance leaves RequiresAdditionalClickOnSelect false.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal record CoupaFrameworkInfo : IDOMFrameworkInfo
    {
        public static CoupaFrameworkInfo Default { get; } = new CoupaFrameworkInfo();

        public bool RequiresAdditionalClickOnSelect { get; init; }
    }
}
