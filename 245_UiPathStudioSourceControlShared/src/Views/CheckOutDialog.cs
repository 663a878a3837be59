/*
 * Declares the check-out dialog on a window base that uses the standard BaseWindowBehavior.
 */
using UiPath.Studio.App.Desktop.Windows;

namespace UiPath.Studio.SourceControl.Shared.Views
{
    public partial class CheckOutDialog : BaseCheckOutDialog
    { }

    public class BaseCheckOutDialog : BaseWindow<BaseWindowBehavior>
    { }
}
