/*
 * Wraps a DataSourceItem with a selection flag that raises PropertyChanged when it changes, so a
 * bound list can track which entries are checked. Its text falls back from Label to Value to Id,
 * and the record's printed form gains the flag.
 */
using System.Activities.DesignViewModels;
using System.ComponentModel;
using System.Text;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows.Models
{
    public record DataSourceItemWithSelection : DataSourceItem, INotifyPropertyChanged
    {
        private bool _isSelected;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Assigning the current value returns early, so no PropertyChanged is raised for a
                // set that changes nothing.
                if (_isSelected == value)
                {
                    return;
                }
                _isSelected = value;
                OnPropertyChange(nameof(IsSelected));
            }
        }

        public DataSourceItemWithSelection(DataSourceItem dataSourceItem, bool isSelected = false) : base(dataSourceItem)
        {
            _isSelected = isSelected;
        }

        private void OnPropertyChange(string propertyname)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyname));
        }

        /// <summary>
        /// Label wins over Value, then Id; only when all three are null is the record's default
        /// ToString used.
        /// </summary>
        public override string ToString() => (Label?.ToString() ??
                                              Value?.ToString() ??
                                              Id?.ToString()) ??
                                             base.ToString();

        /// <summary>
        /// The comma is added only when the base printed some members, and true is returned because
        /// IsSelected itself has always been printed.
        /// </summary>
        protected override bool PrintMembers(StringBuilder builder)
        {
            var result = base.PrintMembers(builder);
            if (result)
            {
                builder.Append(", ");
            }
            builder.Append("IsSelected = ");
            builder.Append(IsSelected);
            return true;
        }
    }
}
