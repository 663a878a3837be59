using System;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// Implement <see cref="IObserver{T}"/> to reduce member
    /// overhead when implementing the interface.
    /// </summary>
    /// <typeparam name="T">The event type to observe.</typeparam>
    public abstract class Observer<T>: IObserver<T>
    {
        /// <summary>
        /// Completion and errors are ignored by default; derived classes override only OnNext.
        /// </summary>
        public virtual void OnCompleted() { }

        public virtual void OnError(Exception error) { }

        public virtual void OnNext(T value) { }
    }
}
