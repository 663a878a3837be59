using System.Collections.Generic;
using System.Linq;
using Microsoft.Z3;

namespace UiPath.TestCaseGenerator.Extensions
{
    /// <summary>
    /// Regular-expression terms over strings that the regex builder puts together.
    /// </summary>
    public static class ContextExtensions
    {
        public static ReExpr MkToReFromChar(this Context context, char character) => context.MkToRe(context.MkString(character.ToString()));

        public static ReExpr MkRangeFromChars(this Context context, char from, char to) => context.MkRange(context.MkString(from.ToString()), context.MkString(to.ToString()));

        /// <summary>
        /// Exactly one character: not empty, and not two or more.
        /// </summary>
        public static ReExpr MkReMatchAnyCharacter(this Context context)
        {
            var notEmpty = context.MkComplement(context.MkToRe(context.MkString(string.Empty)));
            return context.MkIntersect(notEmpty, context.MkComplement(context.MkConcat(notEmpty, notEmpty)));
        }

        public static ReExpr MkComp(this Context context, ReExpr regex) => context.MkComplement(regex);

        /// <summary>
        /// Missing parts (null) are left out; no parts match nothing.
        /// </summary>
        public static ReExpr MkUnionFromQueue(this Context context, Queue<ReExpr> parts)
        {
            var items = parts.Where(p => p != null).ToArray();
            return items.Length == 0 ? context.MkEmptyRe(context.MkReSort(context.StringSort)) : items.Length == 1 ? items[0] : context.MkUnion(items);
        }

        /// <summary>
        /// Missing parts (null) are left out; no parts match the empty string.
        /// </summary>
        public static ReExpr MkConcatFromQueue(this Context context, Queue<ReExpr> parts)
        {
            var items = parts.Where(p => p != null).ToArray();
            return items.Length == 0 ? context.MkToRe(context.MkString(string.Empty)) : items.Length == 1 ? items[0] : context.MkConcat(items);
        }
    }
}
