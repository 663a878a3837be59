/*
 * Groups element-type sources into DOM-based and framework-based families and ranks every source
 * by a fixed priority.
 */
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class ElementTypeSourceExtensions
    {
        public static bool IsDOMBased(this ElementTypeSource source) =>
            source is ElementTypeSource.DOM or ElementTypeSource.DOMLabelFor or ElementTypeSource.DOMParent or ElementTypeSource.DOMLabelParent or ElementTypeSource.DOMFeatures;

        public static bool IsFrameworkBased(this ElementTypeSource source) => source == ElementTypeSource.Framework;

        public static bool IsDOMOrFrameworkBased(this ElementTypeSource source) => source.IsDOMBased() || source.IsFrameworkBased();

        /// <summary>
        /// A higher number ranks first: Framework is 4, any DOM variant 3, CV 2, ElementDefinition
        /// 1 and anything else 0. For example, DOMLabelParent ranks 3.
        /// </summary>
        public static int GetPriority(this ElementTypeSource source) =>
            source.IsFrameworkBased() ? 4 :
            source.IsDOMBased() ? 3 :
            source == ElementTypeSource.CV ? 2 :
            source == ElementTypeSource.ElementDefinition ? 1 : 0;
    }
}
