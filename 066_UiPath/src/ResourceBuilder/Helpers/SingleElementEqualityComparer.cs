using System.Collections;

namespace UiPath.ResourceBuilder.Helpers;

/// <summary>
/// A sequence of one element, so that Except takes exactly that element out of another sequence.
/// </summary>
public class SingleElementEqualityComparer<T>(T element) : IEnumerable<T>
{
    public IEnumerator<T> GetEnumerator()
    {
        yield return element;
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
