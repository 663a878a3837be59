/*
 * Abstract callback base typed by its argument class; the internal constructor keeps subclassing
 * inside the assembly.
 */
using System.Activities.ViewModels.Interfaces.Callbacks;

namespace System.Activities.ViewModels.Interfaces;

public abstract class ViewModelActionCallback<TCallbackArguments>
    where TCallbackArguments : ViewModelCallbackArguments
{
    internal ViewModelActionCallback()
    {
    }
}
