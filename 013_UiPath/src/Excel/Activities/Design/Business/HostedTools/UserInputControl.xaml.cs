/*
 * Code-behind for the user input panel. It caches the UserInputViewModel from DataContext,
 * forwards radio button checks to it as the chosen option, and filters typed text in the index box
 * to digits.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UiPath.Shared.Extensions;

namespace UiPath.Excel.Activities.Design.Business.HostedTools;

/// <summary>
///     Interaction logic for UserInputControl.xaml
/// </summary>
public partial class UserInputControl : UserControl
{
    private UserInputViewModel _viewModel;

    public UserInputControl()
    {
        InitializeComponent();

        DataContextChanged += ExcelAddressInputControl_DataContextChanged;
    }

    private void ExcelAddressInputControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        _viewModel = DataContext as UserInputViewModel;
    }

    private void RadioButton_OnChecked(object sender, RoutedEventArgs e)
    {
        if (_viewModel != null)
        {
            var radioButton = sender as RadioButton;

            if (radioButton != null)
            {
                // Each radio button's DataContext is expected to be a UserInputOption; anything
                // else passes null, which OnOptionChecked ignores.
                _viewModel.OnOptionChecked(radioButton.DataContext as UserInputOption);
            }
        }
    }

    private void IndexTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
    {
        Regex regex = new Regex("[^0-9]+");
        // Marking the input handled discards it whenever it holds a non-digit, so "12" is typed
        // while "-" or "1a" is dropped, and negative numbers cannot be entered.
        e.Handled = regex.IsMatch(e.Text);
    }
}
