/*
 * Tells whether a category lies in the Button to Cell range by numeric comparison of enum values.
 */
namespace UiPath.CV
{
    public static class UIVisionCategoryTypeExtensions
    {
        public static bool IsCvCategory(this UIVisionCategoryType type)
        {
            return type >= UIVisionCategoryType.Button && type <= UIVisionCategoryType.Cell;
        }
    }
}
