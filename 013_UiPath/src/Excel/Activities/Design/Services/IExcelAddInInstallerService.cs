/*
 * Exposes a single method that returns an Action delegate for installing the add-in.
 */
using System;

namespace UiPath.Excel.Activities.Design.Services
{
    public interface IExcelAddInInstallerService
    {
        Action GetInstallDelegate();
    }
}
