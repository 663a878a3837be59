/*
 * Base for view models, raising PropertyChanging before and PropertyChanged after each real
 * property change. It also provides the standard Dispose pattern with an empty Dispose(bool) for
 * subclasses to extend.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows;

namespace UiPath.Excel.Activities.Design.Business.ViewModels
{
    [ExcludeFromCodeCoverage()]
    public class BaseModel : INotifyPropertyChanged, IDisposable, INotifyPropertyChanging
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public event PropertyChangingEventHandler PropertyChanging;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
        {
            PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));
        }

        /// <summary>
        /// Equal values raise neither event; otherwise Changing fires while the old value is still
        /// stored, then the field is set and Changed fires with the name of the calling property.
        /// </summary>
        protected bool SetIfChanged<T>(T newValue, ref T field, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue))
            {
                return false;
            }
            OnPropertyChanging(propertyName);
            field = newValue;
            OnPropertyChanged(propertyName);
            return true;
        }
        public void Dispose()
        {
            Dispose(true);
            // Suppresses finalization after disposal, as the standard pattern does.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here; subclasses override it to release their resources when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
