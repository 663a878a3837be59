using System;
using UiPath.TorvaVio.WPF.ViewModels;

namespace UiPath.TorvaVio.WPF.Controls.MultiSelectDropdown
{
    /// <summary>
    /// One checkable entry of a multi-select dropdown: an id, the name shown, and whether it is
    /// checked; a change of the check is reported to the owner.
    /// </summary>
    internal class MultiSelectDropdownItemModel : ViewModelBase
    {
        private readonly Action _checkedChanged;
        private bool? _isChecked;

        public MultiSelectDropdownItemModel(string id, string name, bool isChecked, Action checkedChanged)
        {
            Id = id;
            Name = name;
            _isChecked = isChecked;
            _checkedChanged = checkedChanged;
        }

        public string Id { get; }

        public string Name { get; }

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                if (_isChecked == value)
                {
                    return;
                }

                _isChecked = value;
                OnPropertyChanged();
                _checkedChanged?.Invoke();
            }
        }
    }
}
