/*
 * Memoizes a value together with the source it was built from. Get calls the caller's factory only
 * when the stored source differs and writes the result back through the ref field.
 */
using System;

namespace UiPath.Scheduler.Core.Components
{
    public class CachedValue<T, TSource>
    {
        public CachedValue(T value, TSource source)
        {
            Value = value;
            Source = source;
        }

        public TSource Source { get; }

        public T Value { get; }
    }

    public static class CachedValue
    {
        public static CachedValue<T, TSource> Get<T, TSource>(TSource source, Func<TSource, CachedValue<T, TSource>> buildValue, ref CachedValue<T, TSource> cachedValue)
        {
            // object.Equals is used, so sources compare by value when TSource overrides Equals.
            if (cachedValue == null || !Equals(cachedValue.Source, source))
            {
                return cachedValue = buildValue(source);
            }

            return cachedValue;
        }
    }
}
