// Stand-in for the localization dictionary: the culture that localized bindings use, and the
// cultures on offer (the invariant culture, to which the host may add).
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;

namespace WPFLocalizeExtension.Engine
{
    public sealed class LocalizeDictionary : INotifyPropertyChanged
    {
        private CultureInfo _culture = CultureInfo.CurrentUICulture;

        public static LocalizeDictionary Instance { get; } = new LocalizeDictionary();

        private LocalizeDictionary()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<CultureInfo> MergedAvailableCultures { get; } = new ObservableCollection<CultureInfo> { CultureInfo.InvariantCulture };

        public CultureInfo Culture
        {
            get => _culture;
            set
            {
                if (value == null || Equals(_culture, value))
                {
                    return;
                }

                _culture = value;
                CultureInfo.CurrentUICulture = value;
                OnPropertyChanged();
            }
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
