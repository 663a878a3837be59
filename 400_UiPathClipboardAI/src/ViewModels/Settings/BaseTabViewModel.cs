/*
 * Abstract base for settings tabs. Each subclass supplies its id, header, change tracking,
 * validation and asynchronous save. A subclass calls NotifyChanged to raise Changed, and ToString
 * shows the header.
 */
using System;
using System.Threading.Tasks;
using UiPath.ClipboardAI.ViewModels.Contracts;
using UiPath.UIAutomationNext.Activities.Design.ViewModels;

namespace UiPath.ClipboardAI.ViewModels.Settings
{
    internal abstract class BaseTabViewModel : BaseViewModel, ITabViewModel
    {
        public event EventHandler Changed;

        public abstract int Id { get; }
        public abstract string Header { get; }

        public abstract bool HasChanges { get; }
        public abstract Task SaveAsync();
        public abstract bool IsValid();

        protected void NotifyChanged()
        {
            // Raises Changed with the tab as sender. Nothing happens when no handler is
            // subscribed.
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public override string ToString() => Header;
    }
}
