/*
 * Card info for the Excel card, typed on IWorkbookQuickHandle, that hands both the default and the
 * actual variable name to an ExcelApplicationCardDescriptor.
 */
using System.Activities;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design.Business;

namespace UiPath.Excel.Activities.Design.Business;

internal class ExcelCardInfo : BaseCardInfo<UiPath.Excel.IWorkbookQuickHandle>
{
    private readonly ExcelApplicationCardDescriptor _cardDescriptor = new ExcelApplicationCardDescriptor();
    public override string DefaultVariableName => _cardDescriptor.DefaultVariableName;
    public override string GetVariableName(Activity card)
    {
        // An activity that isn't an ExcelApplicationCard becomes null through the as cast, so the
        // result is null and no exception is thrown.
        return _cardDescriptor.GetVariableName(card as UiPath.Excel.Activities.Business.ExcelApplicationCard);
    }

    protected override bool HasArgumentDelegate => true;
}
