/*
 * Pairs an observable object with the name of one of its properties as a value-equality record.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public record NotificationSource(INotifyPropertyChanged Source, string PropertyName) : INotificationSource
    {
    }
}
