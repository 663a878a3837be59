/*
 * Declares a main window that opens, closes, exits and signals refresh requests.
 */
using System;

namespace UiPath.Agent.Views
{
    public interface IMainWindow
    {
        event Action RefreshAdvised;

        void Open();

        void Close();

        void Exit();
    }
}
