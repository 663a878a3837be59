/*
 * Declares a service that hands callers an Action from GetInstallDelegate.
 */
using System;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    public interface IExcelAddInInstallerService
    {
        Action GetInstallDelegate();
    }
}
