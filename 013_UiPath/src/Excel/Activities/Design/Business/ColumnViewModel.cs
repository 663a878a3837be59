/*
 * Mirrors the edited activity's Columns property as a list of wrapper model items, each holding
 * one string argument. SetModelItem fills the wrappers from the activity and only then subscribes
 * to list and per-item changes. After that, every add, remove or wrapper edit rewrites the whole
 * Columns list back onto the activity. A wrapper's CanBeRemoved flag follows whether its argument
 * has an expression.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.Excel.Activities.Design.Extensions;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ColumnViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Activity whose Columns property is read and written; SetModelItem sets it and must run
        /// before any other member uses it.
        /// </summary>
        private ModelItem _activityModelItem;

        public ColumnViewModel()
        {
            ColumnModelItems = new ObservableCollection<ModelItem>();
        }

        public ObservableCollection<ModelItem> ColumnModelItems { get; }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Columns { get; set; }

        public void SetModelItem(ModelItem activityModelItem)
        {
            // Unhooked before Clear because Clear raises a Reset change, which would otherwise
            // save an empty column list onto the previous activity.
            ColumnModelItems.CollectionChanged -= ColumnModelItems_CollectionChanged;
            ColumnModelItems.Clear();
            _activityModelItem = activityModelItem;
            LoadColumns();
        }

        /// <summary>
        /// Appends a wrapper with an empty argument; the Add already triggers a save, so the
        /// activity gains the new column at once.
        /// </summary>
        public ModelItem AddNewColumn()
        {
            var newModelItem = CreateNewInArgumentActivityModelItem(new InArgument<string>());
            ColumnModelItems.Add(newModelItem);

            var activity = (InArgumentActivity)newModelItem.GetCurrentValue();
            // A fresh argument has no expression, so this sets CanBeRemoved to false.
            newModelItem.Properties["CanBeRemoved"].SetValue(CanBeRemoved(activity.Argument));

            return newModelItem;
        }

        /// <summary>
        /// Null is ignored, and an item not in the list changes nothing; a real removal detaches
        /// the item's handler and saves through the collection-changed handler.
        /// </summary>
        public void RemoveColumn(ModelItem columnToRemove)
        {
            if (columnToRemove == null)
            {
                return;
            }

            ColumnModelItems?.Remove(columnToRemove);
        }

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The collection handler is still detached here, so filling the list does not save back
        /// once per stored argument.
        /// </summary>
        private void LoadColumns()
        {
            foreach (var inArgument in ReadActivityColumns())
            {
                var modelItem = CreateNewInArgumentActivityModelItem(inArgument);
                ColumnModelItems.Add(modelItem);
            }

            foreach (var modelItem in ColumnModelItems)
            {
                modelItem.PropertyChanged += ColumnModelItem_PropertyChanged;
            }

            ColumnModelItems.CollectionChanged += ColumnModelItems_CollectionChanged;
        }

        /// <summary>
        /// Keeps per-item subscriptions in step with added and removed items, then saves for any
        /// change action.
        /// </summary>
        private void ColumnModelItems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var modelItem in e.OldItems.OfType<ModelItem>())
                {
                    modelItem.PropertyChanged -= ColumnModelItem_PropertyChanged;
                }
            }

            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (var modelItem in e.NewItems.OfType<ModelItem>())
                {
                    modelItem.PropertyChanged += ColumnModelItem_PropertyChanged;
                }
            }

            SaveFilesToActivity();
        }

        /// <summary>
        /// Any wrapper property change triggers a save; only an Argument change recomputes
        /// CanBeRemoved, for example turning it true once an expression is entered.
        /// </summary>
        private void ColumnModelItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(InArgumentActivity.Argument))
            {
                var modelItem = (ModelItem)sender;
                var activity = (InArgumentActivity)modelItem.GetCurrentValue();
                modelItem.Properties["CanBeRemoved"].SetValue(CanBeRemoved(activity.Argument));
            }

            SaveFilesToActivity();
        }

        /// <summary>
        /// True only when the argument exists and has an expression; null or a new empty argument
        /// gives false.
        /// </summary>
        private static bool CanBeRemoved(InArgument<string> argument) => argument?.Expression != null;

        private void SaveFilesToActivity()
        {
            // Unwraps each wrapper's argument in list order into a new list, so the activity
            // receives a snapshot rather than the live collection.
            var activities = ColumnModelItems
                .Take(ColumnModelItems.Count)
                .Select(x => ((InArgumentActivity)x.GetCurrentValue()).Argument)
                .ToList();

            WriteActivityColumns(activities);
        }

        /// <summary>
        /// Yields an empty sequence when Columns is unset or does not hold a sequence of string
        /// arguments.
        /// </summary>
        private IEnumerable<InArgument<string>> ReadActivityColumns() => _activityModelItem.Properties["Columns"].Value?.GetCurrentValue() as IEnumerable<InArgument<string>> ?? Enumerable.Empty<InArgument<string>>();

        /// <summary>
        /// Writes through the model item, so the change goes through the designer's model.
        /// </summary>
        private void WriteActivityColumns(List<InArgument<string>> value) => _activityModelItem.Properties["Columns"].SetValue(value);

        /// <summary>
        /// An editable item of the step's editing context that holds one column argument.
        /// </summary>
        private ModelItem CreateNewInArgumentActivityModelItem(InArgument<string> argument) =>
            ModelFactory.CreateItem(_activityModelItem.GetEditingContext(), new InArgumentActivity { Argument = argument, CanBeRemoved = CanBeRemoved(argument) });

        /// <summary>
        /// Activity that only carries one argument and its removal flag so it can be wrapped as a
        /// model item; Execute does nothing.
        /// </summary>
        internal class InArgumentActivity : CodeActivity
        {
            public InArgument<string> Argument { get; set; }

            public bool CanBeRemoved { get; set; }

            protected override void Execute(CodeActivityContext context)
            {
            }
        }
    }
}
