/*
 * Checks whether a slide master name equals the default slide master placeholder constant.
 */
namespace UiPath.Presentations.Extensions
{
    public static class StringExtensions
    {
        public static bool IsDefaultSlideMaster(this string slideMasterName)
        {
            return slideMasterName == PowerPointConstants.DefaultSlideMasterPlaceHolder;
        }
    }
}
