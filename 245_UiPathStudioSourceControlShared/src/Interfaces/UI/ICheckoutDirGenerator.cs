/*
 * Holds a checkout directory that is updated from a repository URI, with a settable string filter,
 * an initial directory and a disable switch.
 */
using System;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface ICheckoutDirGenerator
    {
        string CheckOutDir { get; set; }
        Func<string, string> Filter { get; set; }
        void Disable();
        void SetInitialDirectory(string initialDirectory);
        bool Update(string repositoryUri);
    }
}
