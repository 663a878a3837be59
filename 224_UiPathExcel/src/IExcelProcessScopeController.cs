/*
 * Declares pushing a process scope, which returns an IDisposable, and reading the active scope.
 */
using System;

namespace UiPath.Excel;

internal interface IExcelProcessScopeController
{
    IDisposable PushScope(ExcelProcessScope scope);
    ExcelProcessScope GetActiveProcessScope();
}
