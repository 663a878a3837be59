/*
 * Adapts a strongly typed parse attempt to the untyped ITypeDetector contract: the abstract
 * generic overload does the work, and the non-generic overload boxes its result into the object
 * output and passes its success flag through.
 */
using System;

namespace UiPath.Core.Format
{
    internal abstract class BaseTypeDetector<T> : ITypeDetector
    {
        public abstract bool CanConvert(string value, out T result);

        public Type Type => typeof(T);

        public bool CanConvert(string value, out object objValue)
        {
            var canConvert = CanConvert(value, out T result);
            objValue = result;
            return canConvert;
        }
    }
}
