/*
 * Compares two sequences that may hold different element types using a caller-supplied predicate.
 * It fails through xUnit asserts on a length mismatch or on a pair that doesn't match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
namespace UiPath.Studio.Tests.Common;
public static class ShouldyExtensions
{
	public static void ShouldBe<T, U>(this IEnumerable<T> actual, IEnumerable<U> expected, Func<T, U, bool> comparer, bool ignoreOrder = false)
	{
		var actualValues = actual.ToArray();
		var expectedValues = expected.ToArray();
		Assert.Equal(expectedValues.Length, actualValues.Length);
		for (int i = 0; i < expectedValues.Length; i++)
		{
			if (ignoreOrder)
			{
				// Each actual element only needs to match some expected element, and duplicates
				// aren't counted. For example, actual [a,a] passes against expected [a,b].
				Assert.Contains(expectedValues, x => comparer(actualValues[i], x));
			}
			else
			{
				Assert.True(comparer(actualValues[i], expectedValues[i]), $"Array values differ at position {i}");
			}
		}
	}
}
