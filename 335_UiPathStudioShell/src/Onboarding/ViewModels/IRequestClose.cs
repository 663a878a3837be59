/*
 * Exposes a single RequestClose event that implementers raise to ask for closing.
 */
using System;

namespace UiPath.Studio.Shell.Onboarding.ViewModels
{
    public interface IRequestClose
    {
        event EventHandler RequestClose;
    }
}
