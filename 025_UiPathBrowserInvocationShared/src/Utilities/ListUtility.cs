/*
 * List helpers. GetRandomNumbers returns the given number plus random numbers that differ from it,
 * shuffled so its position is random. The IsEmpty and IsNotEmpty extensions treat null as empty.
 */
using System;
using System.Collections.Generic;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    public static class ListUtility
    {
        private static readonly Random rng = new Random();

        public static List<int> GetRandomNumbers(int existingNumber, int size = 3, int minValue = 10, int maxValue = 99)
        {
            Random random = new Random();
            var numbers = new List<int> { existingNumber };

            while (numbers.Count < size)
            {
                // Next excludes its upper bound, so the defaults give 10 to 98. The extra numbers
                // may repeat each other.
                var number = random.Next(minValue, maxValue);
                if (number != existingNumber)
                    numbers.Add(number);
            }

            Shuffle(numbers);

            return numbers;
        }

       public static bool IsNotEmpty<T>(this IList<T> list)
        {
            return list != null && list.Count > 0;
        }

        public static bool IsEmpty<T>(this IList<T> list)
        {
            return list == null || list.Count == 0;
        }

        private static void Shuffle<T>(this IList<T> list)
        {
            var count = list.Count;
            // Fisher–Yates: walks from the end, swapping each slot with a random slot at or before
            // it, so every order is equally likely.
            while (count > 1)
            {
                count--;
                int k = rng.Next(count + 1);
                T value = list[k];
                list[k] = list[count];
                list[count] = value;
            }
        }
    }
}
