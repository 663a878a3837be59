/*
 * Type tests that choose which collection editor fits a property type, plus a check that the
 * property's current value can be shown in it. Each collection test first requires a generic type
 * whose generic definition is enumerable. It then inspects only the first generic argument and
 * reports, through out parameters, the item type to edit and a default item type.
 * IsInArgumentOfIEnumerable handles the opposite nesting, an argument wrapping a collection.
 * CanDisplayArgumentValue picks the C# or Visual Basic parser from the expression language and
 * asks it whether the current expression text parses as a collection.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Widgets.CollectionWidget
{
    internal static class CollectionWidgetUtils
    {
        public static bool IsIEnumerableOfPrimitiveOrString(this Type originalType)
        {
            return originalType.IsIEnumerableOfPrimitiveOrString(out _);
        }

        public static bool IsIEnumerableOfPrimitiveOrString(this Type originalType, out Type collectionType)
        {
            collectionType = null;
            if (originalType is null || !originalType.IsGenericIEnumerable())
                return false;

            // Only the first generic argument is read, and it counts only if the type enumerates
            // items of that type, so a dictionary does not pass.
            var t = originalType.GenericTypeArguments.First();

            // List<int> gives int and List<string> gives string. List<decimal> fails, because
            // decimal is not a primitive type.
            if ((t.IsPrimitive || t == typeof(string)) && typeof(IEnumerable<>).MakeGenericType(t).IsAssignableFrom(originalType))
            {
                collectionType = t;
                return true;
            }
            return false;
        }

        public static bool IsIEnumerableOfInArgument(this Type originalType)
        {
            return originalType.IsIEnumerableOfInArgument(out _, out _);
        }

        public static bool IsIEnumerableOfInArgument(this Type originalType, out Type collectionType, out Type defaultItemType)
        {
            collectionType = null;
            defaultItemType = null;

            if (originalType is null || !originalType.IsGenericIEnumerable())
                return false;

            var t = originalType.GenericTypeArguments.First();

            // Matches only a non-generic InArgument item type, such as List<InArgument>. Rows then
            // use InArgument as the item type, with string as the default.
            if (typeof(InArgument).IsAssignableFrom(t) && !t.IsGenericType)
            {
                collectionType = typeof(InArgument);
                defaultItemType = typeof(string);
                return true;
            }
            return false;
        }

        public static bool IsIEnumerableOfInArgumentOfSpecificType(this Type originalType)
        {
            return originalType.IsIEnumerableOfInArgumentOfSpecificType(out _, out _);
        }

        public static bool IsIEnumerableOfInArgumentOfSpecificType(this Type originalType, out Type collectionType, out Type defaultItemType)
        {
            collectionType = null;
            defaultItemType = null;

            if (originalType is null || !originalType.IsGenericIEnumerable())
                return false;

            var t = originalType.GenericTypeArguments.First();

            // List<InArgument<int>> gives InArgument<int> and a default item type of int. A class
            // derived from InArgument<T> fails the definition check.
            if (typeof(InArgument).IsAssignableFrom(t) && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(InArgument<>))
            {
                collectionType = t;
                defaultItemType = t.GetGenericArguments()[0];
                return true;

            }
            return false;
        }

        /// <summary>
        /// Matches an argument that wraps a collection: InArgument&lt;List&lt;int&gt;&gt; gives
        /// List&lt;int&gt; as the collection type and int as the item type.
        /// </summary>
        public static bool IsInArgumentOfIEnumerable(this Type originalType, out Type collectionType, out Type itemType)
        {
            itemType = null;
            collectionType = null;
            if (originalType is null || !typeof(InArgument).IsAssignableFrom(originalType) || !originalType.IsGenericType)
                return false;

            collectionType = originalType.GenericTypeArguments.FirstOrDefault();

            // string is excluded even though it enumerates chars.
            if (collectionType is null || collectionType == typeof(string))
                return false;

            Type enumerableType = null;

            // An interface counts only when it is exactly IEnumerable<T>. Other interfaces, such
            // as IList<int>, match neither branch and return false.
            if (collectionType.IsInterface
                && collectionType.IsGenericType
                && collectionType.GetGenericTypeDefinition() == typeof(IEnumerable<>))
            {
                enumerableType = collectionType;
            }
            else if (!collectionType.IsInterface)
            {
                // For a class, the first IEnumerable<> that GetInterfaces lists is used. A
                // Dictionary<K,V> therefore yields KeyValuePair<K,V> items.
                enumerableType = collectionType
                    .GetInterfaces()
                    .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            }

            if (enumerableType is not null)
            {
                itemType = enumerableType.GetGenericArguments().First();
                return true;
            }
            return false;
        }

        public static async Task<bool> CanDisplayArgumentValue(this IWidgetViewModel widgetViewModel)
        {
            // A value that is not an InArgument leaves argument null, and the parser is then given
            // an empty string.
            var argument = (await widgetViewModel.GetValue()) as InArgument;
            // An argument whose expression is not text-based cannot be shown in the collection
            // editor.
            if (argument is not null && argument.Expression is not ITextExpression)
                return false;

            // Every language other than Visual Basic uses the C# parser.
            ICollectionExpressionParser collectionParser = widgetViewModel.ExpressionLanguage != UiPath.Project.ExpressionLanguage.VisualBasic
                ? new CSharpCollectionExpressionParser()
                : new VisualBasicCollectionExpressionParser();

            return collectionParser.TryParse(((argument?.Expression as ITextExpression)?.ExpressionText) ?? string.Empty, out _);
        }

        /// <summary>
        /// Tests the generic definition, not the closed type. List&lt;&gt; passes, arrays fail
        /// because they are not generic types, and Nullable&lt;&gt; fails because it is not
        /// enumerable.
        /// </summary>
        private static bool IsGenericIEnumerable(this Type originalType)
        {
            if (!originalType.IsGenericType)
                return false;

            if (!typeof(IEnumerable).IsAssignableFrom(originalType.GetGenericTypeDefinition()))
                return false;

            return true;
        }

    }
}
