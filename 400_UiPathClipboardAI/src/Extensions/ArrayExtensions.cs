namespace UiPath.ClipboardAI.Extensions;

internal static class ArrayExtensions
{
    /// <summary>
    /// Walks from startIdx by increment and returns the last index before the predicate first
    /// matches. Returns startIdx if it matches at once, and -1 for an empty or null array or a
    /// start past the end. A negative start is not checked.
    /// </summary>
    public static int FindClosest<T>(this T[] arr, int startIdx, int increment, Func<T, int, bool> predicate)
    {
        // if the sequence is empty, return -1
        if (arr == null || arr.Length == 0)
        {
            return -1;
        }

        // if startIdx is out of bounds, return -1
        if (arr.Length <= startIdx)
        {
            return -1;
        }

        // idx contains always an element from the sequence
        // the sequence has at least 1 element as it was checked above
        // therefore, idx will be initialized at least with arr[0]
        var idx = startIdx;

        if (increment < 0)
        {
            // iterate from startIdx to 'smallerThanZero'
            for (var i = startIdx; i >= 0; i += increment)
            {
                if (predicate.Invoke(arr[i], i))
                {
                    break;
                }

                idx = i;
            }
        }
        else
        {
            for (var i = startIdx; i < arr.Length; i += increment)
            {
                if (predicate.Invoke(arr[i], i))
                {
                    break;
                }

                idx = i;
            }
        }

        return idx;
    }

    /// <summary>
    /// Builds a new array; the input is not changed.
    /// </summary>
    public static T[] Append<T>(this T[] arr, T newElement)
    {
        return arr.Concat(new[] { newElement }).ToArray();
    }
}
