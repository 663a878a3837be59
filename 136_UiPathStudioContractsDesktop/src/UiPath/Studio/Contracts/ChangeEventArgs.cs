using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>A value that changed: the one before and the one now.</summary>
    public class ChangeEventArgs<T> : EventArgs
    {
        public ChangeEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T OldValue { get; }

        public T NewValue { get; }
    }
}
