/*
 * Reports whether the business-package feature flag for indicating in Excel with a dynamic sheet
 * is enabled.
 */
using System;
using UiPath.Activities.Contracts;

namespace UiPath.Excel.Activities.Design.Services.Helpers;

internal class StudioFeaturesChecker : IStudioFeaturesChecker
{
    public bool IndicateInExcelWithDynamicSheet()
    {
        return new Func<bool>(() => BusinessPackageFeatures.HasFeature("IndicateInExcelWithDynamicSheet")).Invoke();
    }
}
