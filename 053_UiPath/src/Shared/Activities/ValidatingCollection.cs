using System;
using System.Collections.ObjectModel;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// A collection that hands each item added or set to <see cref="OnAddValidationCallback"/>
    /// first, which throws to refuse it.
    /// </summary>
    internal class ValidatingCollection<T> : Collection<T>
    {
        public Action<T> OnAddValidationCallback { get; set; }

        protected override void InsertItem(int index, T item)
        {
            OnAddValidationCallback?.Invoke(item);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            OnAddValidationCallback?.Invoke(item);
            base.SetItem(index, item);
        }
    }
}
