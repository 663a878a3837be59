namespace UiPath.ClipboardAI.Controls.Tutorial;


/// <summary>
/// Interaction logic for CheckoutVideoControl.xaml
/// </summary>
internal partial class CheckoutVideoControl
{
    /// <summary>
    /// Tutorial panel whose behaviour is defined in its XAML.
    /// </summary>
    public CheckoutVideoControl()
    {
        InitializeComponent();
    }
}
