using System;
using System.Linq;
using UiPath.Studio.Api.Controls.Base;

namespace UiPath.Activities.Api.Workflow.Controls.Wrappers.Base
{
    /// <summary>
    /// Serializable copy of a control that picks from a list of items.
    /// </summary>
    [Serializable]
    public class ItemsControlDescriptionBaseWrapper<T> : InputControlDescriptionBaseWrapper<T>
    {
        public ItemsControlDescriptionBaseWrapper()
        {
        }

        public ItemsControlDescriptionBaseWrapper(ItemsControlDescriptionBase<T> wrappedItem) : base(wrappedItem)
        {
            Items = wrappedItem.Items?.ToArray();
        }

        public T[] Items { get; set; }
    }
}
