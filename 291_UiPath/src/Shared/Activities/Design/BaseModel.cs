using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace UiPath.Shared.Activities.Design
{
	/// <summary>
	/// Base of the design-time view models: tells bound views that a property changed (the setter tells only of a
	/// value that differs).
	/// </summary>
	public class BaseModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>Sets the field and tells of the change, where the value differs; whether it did.</summary>
		protected bool SetIfChanged<T>(T value, ref T field, [CallerMemberName] string propertyName = null)
		{
			if (EqualityComparer<T>.Default.Equals(field, value))
			{
				return false;
			}

			field = value;
			OnPropertyChanged(propertyName);
			return true;
		}
	}
}
