/*
 * Computes the bounding rectangle that covers every element's area in a date-time group.
 */
using System.Drawing;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions;

internal static class DateTimeGroupInfoExtensions
{
    public static Rectangle GetArea(this IDateTimeGroupInfo info) => info.GetElements().Select(e => e.Element.Area).GetUnionArea();
}
