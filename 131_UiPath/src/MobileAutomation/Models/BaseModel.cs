using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.MobileAutomation.Models
{
    /// <summary>
    /// Base of the view models: tells bound views that a property changed.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
