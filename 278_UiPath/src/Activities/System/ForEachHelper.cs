/*
 * Finds the element type that enumerating a given type yields by reflecting on its public instance
 * GetEnumerator method and looking for IEnumerator<T> in that method's return type. For an
 * interface with no GetEnumerator of its own, each inherited interface is tried, and a result is
 * accepted only when exactly one gives a type. Null means nothing was found or the result was
 * ambiguous.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UiPath.Activities.System
{
	internal static class ForEachHelper
	{
		internal static Type GetGenericEnumeratorElementType(Type collectionType)
		{
			if (collectionType == null)
			{
				return null;
			}
			Type genericEnumeratorElementTypeInternal = ForEachHelper.GetGenericEnumeratorElementTypeInternal(collectionType);
			if (genericEnumeratorElementTypeInternal != null)
			{
				return genericEnumeratorElementTypeInternal;
			}
			if (collectionType.IsInterface)
			{
				// For example, IList<int> declares no GetEnumerator. Among its interfaces, only
				// IEnumerable<int> yields a type (int), so array holds one entry and int is
				// returned.
				Type[] array = (from x in (from x in collectionType.GetInterfaces()
                                          select ForEachHelper.GetGenericEnumeratorElementTypeInternal(x))
                                    where x != null
                                    select x).ToArray<Type>();
				if (array.Length == 1)
				{
					return array[0];
				}
			}
			return null;
		}
		private static Type GetGenericEnumeratorElementTypeInternal(Type collectionType)
		{
			Type typeInfo = collectionType.GetMethod("GetEnumerator", BindingFlags.Instance | BindingFlags.Public)?.ReturnType;
			if (typeInfo != null)
			{
				if (ForEachHelper.IsGenericEnumerator(typeInfo))
				{
					return ForEachHelper.GetGenericElementType(typeInfo);
				}
				// The enumerator need not be generic itself: List<int>.Enumerator is a struct
				// whose interfaces include IEnumerator<int>.
				Type type = (from t in typeInfo.GetInterfaces()
                             where ForEachHelper.IsGenericEnumerator(t)
                             select t).SingleOrDefault<Type>();
				if (type != null)
				{
					return ForEachHelper.GetGenericElementType(type);
				}
			}
			return null;
		}
		private static bool IsGenericEnumerator(Type enumeratorType)
		{
			return enumeratorType.IsGenericType && enumeratorType.GetGenericTypeDefinition() == typeof(global::System.Collections.Generic.IEnumerator<>);
		}
		private static Type GetGenericElementType(Type genericEnumeratorType)
		{
			// IEnumerator<> has exactly one type argument, so Single always finds it.
			return (from x in genericEnumeratorType.GetGenericArguments()
                    select x).Single<Type>();
		}
	}
}
